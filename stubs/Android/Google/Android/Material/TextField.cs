// Stand-in for Google Material Components' text fields: TextInputLayout (its EditText sits in an inner frame, and
// an enabled error shows in a child TextView with id textinput_error), TextInputEditText, MaterialAutoCompleteTextView.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public const int EndIconCustom = -1;
        public const int EndIconNone = 0;
        public const int EndIconPasswordToggle = 1;
        public const int EndIconClearText = 2;
        public const int EndIconDropdownMenu = 3;

        private readonly FrameLayout inputFrame;
        private global::Android.Widget.TextView errorView;
        private string error;

        public TextInputLayout(Context context) : this(context, null) { }

        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
            inputFrame = new FrameLayout(context);
            base.AddView(inputFrame, -1, new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
            Hint = attrs.Android("hint");
            if (attrs?.GetAttributeValue(null, "endIconMode") is string mode)
            {
                EndIconMode = mode switch
                {
                    "password_toggle" => EndIconPasswordToggle,
                    "clear_text" => EndIconClearText,
                    "dropdown_menu" => EndIconDropdownMenu,
                    "custom" => EndIconCustom,
                    _ => EndIconNone,
                };
            }
        }

        /// <summary>
        /// The defStyleAttr argument is dropped here; Material applies it as the default style.
        /// </summary>
        public TextInputLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        protected TextInputLayout(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public EditText EditText { get; private set; }

        public string Hint { get; set; }

        public int EndIconMode { get; set; }

        public bool EndIconVisible { get; set; } = true;

        public Drawable EndIconDrawable { get; set; }

        public Drawable ErrorIconDrawable { get; set; }

        public int BoxStrokeWidth { get; private set; }

        public int BoxStrokeWidthFocused { get; private set; }

        public void SetBoxStrokeWidthResource(int boxStrokeWidthResId) => BoxStrokeWidth = Resources.GetDimensionPixelSize(boxStrokeWidthResId);

        public void SetBoxStrokeWidthFocusedResource(int boxStrokeWidthFocusedResId) => BoxStrokeWidthFocused = Resources.GetDimensionPixelSize(boxStrokeWidthFocusedResId);

        public bool ErrorEnabled
        {
            get => errorView != null;
            set
            {
                if (value && errorView == null)
                {
                    errorView = new global::Android.Widget.TextView(Context) { Id = ResourceIds.IdOf("Id", "textinput_error"), Visibility = ViewStates.Gone };
                    base.AddView(errorView, -1, new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
                }
                else if (!value && errorView != null)
                {
                    RemoveView(errorView);
                    errorView = null;
                }
            }
        }

        /// <summary>Setting an error enables the error line and shows the text; null hides it.</summary>
        public string Error
        {
            get => error;
            set
            {
                error = value;
                if (!string.IsNullOrEmpty(value))
                {
                    ErrorEnabled = true;
                }
                if (errorView != null)
                {
                    errorView.Text = value;
                    errorView.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
                }
            }
        }

        public override void AddView(View child, int index, ViewGroup.LayoutParams lp)
        {
            // A later EditText silently replaces the earlier one as EditText here, and both stay
            // in the inner frame. Material's TextInputLayout throws when a second EditText is
            // added.
            if (child is EditText edit)
            {
                EditText = edit;
                inputFrame.AddView(child, -1, lp);
                if (string.IsNullOrEmpty(Hint))
                {
                    Hint = edit.Hint;
                    edit.Hint = null;
                }
                return;
            }
            base.AddView(child, index, lp);
        }

        public void SetEndIconDrawable(Drawable endIconDrawable) => EndIconDrawable = endIconDrawable;

        public void SetEndIconDrawable(int resId) => EndIconDrawable = resId == 0 ? null : Resources.GetDrawable(resId, null);
    }

    public class TextInputEditText : EditText
    {
        internal override string HintFallback => (Parent?.Parent as TextInputLayout)?.Hint;

        public TextInputEditText(Context context) : base(context) { }

        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public TextInputEditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        protected TextInputEditText(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class MaterialAutoCompleteTextView : AutoCompleteTextView
    {
        public MaterialAutoCompleteTextView(Context context) : base(context) { }

        public MaterialAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public MaterialAutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        protected MaterialAutoCompleteTextView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
