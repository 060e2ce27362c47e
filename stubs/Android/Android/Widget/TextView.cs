// Stand-in for the Android platform: android.widget.TextView and EditText. Text changes go through the input
// filters and raise the text-changed events and watchers, as when the user types.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;
using StandIn;

namespace Android.Widget
{
    public class TextView : View
    {
        private ICharSequence text = new SpannableString(string.Empty);
        private IInputFilter[] filters = new IInputFilter[0];
        private readonly List<ITextWatcher> watchers = new();

        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs.Android("text") is string t)
            {
                text = new SpannableString(t);
            }
            Hint = attrs.Android("hint");
            if (attrs.Android("maxLength") is string max && int.TryParse(max, out var m))
            {
                filters = new IInputFilter[] { new InputFilterLengthFilter(m) };
            }
            if (attrs.Android("inputType") is string it)
            {
                // Only the class is matched, so "numberPassword" becomes a text password,
                // "numberDecimal" gets no decimal flag and any other flag word is dropped, unlike
                // Android, which maps every inputType flag.
                InputType = it.Contains("Password") ? InputTypes.ClassText | InputTypes.TextVariationPassword
                    : it.Contains("phone") ? InputTypes.ClassPhone : it.Contains("number") ? InputTypes.ClassNumber : InputTypes.ClassText;
            }
            if (attrs.Android("imeOptions") is string ime && Enum.TryParse<Android.Views.InputMethods.ImeAction>(ime.Replace("action", string.Empty), true, out var action))
            {
                ImeOptions = action;
            }
        }

        /// <summary>
        /// The defStyleAttr and defStyleRes arguments are ignored here, so no default style
        /// applies, unlike Android.
        /// </summary>
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }

        protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The text as shown; setting it (the device types this way) applies the input filters and raises the text-changed events.</summary>
        public string Text
        {
            get => text.ToString();
            set => TextFormatted = new SpannableString(value ?? string.Empty);
        }

        public ICharSequence TextFormatted
        {
            get => text;
            set => Replace(value ?? new SpannableString(string.Empty));
        }

        public string Hint
        {
            get => hint ?? HintFallback;
            set => hint = value;
        }

        private string hint;

        /// <summary>The hint shown when the view has none of its own (a TextInputLayout's, for its edit text).</summary>
        internal virtual string HintFallback => null;

        public string Error { get; set; }

        /// <summary>In pixels; setting it takes scaled pixels, as SetTextSize(Sp, value).</summary>
        public float TextSize
        {
            get => textSize;
            set => SetTextSize(ComplexUnitType.Sp, value);
        }

        private float textSize = 14f;

        public PaintFlags PaintFlags { get; set; }

        public Typeface Typeface { get; set; }

        public GravityFlags Gravity { get; set; }

        /// <summary>
        /// Setting this only stores the value, unlike Android, which also picks a key listener and,
        /// for passwords, a hiding transformation.
        /// </summary>
        public InputTypes InputType { get; set; } = InputTypes.Null;

        public ImeAction ImeOptions { get; set; }

        public IKeyListener KeyListener { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public ITransformationMethod TransformationMethod { get; set; }

        public Color CurrentTextColor { get; private set; } = Color.Black;

        public ColorStateList TextColors { get; private set; }

        public Color CurrentHintTextColor { get; private set; }

        public bool AllCaps { get; private set; }

        public bool SingleLine { get; private set; }

        private Drawable[] compoundDrawables = new Drawable[4];

        /// <summary>
        /// Writes into the returned array change this view's drawables, unlike Android, which hands
        /// back a copy.
        /// </summary>
        public Drawable[] GetCompoundDrawables() => compoundDrawables;

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>
        /// The BufferType is ignored here; whether an Editable is kept depends only on the view
        /// being an EditText.
        /// </summary>
        public void SetText(ICharSequence text, BufferType type) => TextFormatted = text;

        public void SetText(string text, BufferType type) => Text = text;

        public void SetText(int resid) => Text = Resources.GetString(resid);

        /// <summary>
        /// The whole text is replaced, so watchers see start 0 over the old length, unlike Android,
        /// which reports only the appended range starting at the old length.
        /// </summary>
        public void Append(string text) => Text = Text + text;

        private void Replace(ICharSequence value)
        {
            foreach (var f in filters)
            {
                var dest = text as ISpanned ?? new SpannableString(text.ToString());
                // Filters here get the current text as dest with its whole range replaced, unlike
                // Android's setText, which passes an empty dest with range 0 to 0; dest is built
                // from the old text for every filter.
                value = f.FilterFormatted(value, 0, value.Length(), dest, 0, dest.Length()) ?? value;
            }
            string old = text.ToString();
            string now = value.ToString();
            var editable = value as IEditable ?? new SpannableStringBuilder(value);
            foreach (var w in watchers.ToArray())
            {
                w.BeforeTextChanged(text, 0, old.Length, now.Length);
            }
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, now.Length));
            text = this is EditText ? editable : value;
            foreach (var w in watchers.ToArray())
            {
                w.OnTextChanged(text, 0, old.Length, now.Length);
            }
            TextChanged?.Invoke(this, new TextChangedEventArgs(now, 0, old.Length, now.Length));
            foreach (var w in watchers.ToArray())
            {
                w.AfterTextChanged(editable);
            }
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
        }

        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);

        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);

        public void SetFilters(IInputFilter[] filters) => this.filters = filters ?? new IInputFilter[0];

        public IInputFilter[] GetFilters() => filters;

        /// <summary>The keyboard's action key (Done, Next, Go ...): the listener, then the EditorAction handlers.</summary>
        public bool OnEditorAction(ImeAction actionCode)
        {
            // With no handler nothing happens and false is returned, unlike Android, which moves
            // focus on Next and closes the keyboard on Done.
            if (EditorAction != null)
            {
                var e = new EditorActionEventArgs(true, actionCode, null);
                EditorAction(this, e);
                return e.Handled;
            }
            return false;
        }

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color;
            TextColors = ColorStateList.ValueOf(color);
        }

        public void SetTextColor(ColorStateList colors)
        {
            TextColors = colors;
            // A null list gives a colour of 0 here, unlike Android, which throws.
            CurrentTextColor = new Color(colors?.DefaultColor ?? 0);
        }

        public void SetHintTextColor(Color color) => CurrentHintTextColor = color;

        /// <summary>
        /// Highlight colour, line spacing and cursor visibility are ignored by this stub.
        /// </summary>
        public void SetHighlightColor(Color color) { }

        public void SetTextSize(ComplexUnitType unit, float size) => textSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;

        public void SetSingleLine() => SetSingleLine(true);

        /// <summary>
        /// Only the flag changes, unlike Android, which also limits the view to one line and clears
        /// the multi-line input flag.
        /// </summary>
        public void SetSingleLine(bool singleLine) => SingleLine = singleLine;

        public void SetLineSpacing(float add, float mult) { }

        public int MaxLines { get; private set; } = int.MaxValue;

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        public Drawable TextCursorDrawable { get; set; }

        public void SetCursorVisible(bool visible) { }

        public void SetRawInputType(InputTypes type) => InputType = type;

        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) => compoundDrawables = new[] { left, top, right, bottom };

        /// <summary>
        /// No bounds are set on the drawables, unlike Android, which sizes them to their intrinsic
        /// width and height.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) => SetCompoundDrawables(left, top, right, bottom);

        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            Drawable D(int id) => id == 0 ? null : Resources.GetDrawable(id);
            SetCompoundDrawables(D(left), D(top), D(right), D(bottom));
        }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Init(); }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Init(); }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }

        protected EditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        private void Init()
        {
            Clickable = true;
            FocusableInTouchMode = true;
            if (InputType == InputTypes.Null)
            {
                InputType = InputTypes.ClassText;
            }
        }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        public void SetSelection(int index) => SetSelection(index, index);

        public void SetSelection(int start, int stop)
        {
            // A start above the length or a negative stop is accepted, and the exception is a .NET
            // IndexOutOfRangeException, unlike Android, which throws IndexOutOfBoundsException for
            // any out-of-range index.
            if (start < 0 || stop > Text.Length)
            {
                throw new IndexOutOfRangeException($"setSelection({start}, {stop}) out of bounds for length {Text.Length}");
            }
            SelectionStart = start;
            SelectionEnd = stop;
        }
    }
}
