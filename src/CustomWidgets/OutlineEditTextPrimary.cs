/*
 * Text field widget with two setup modes. SetLineStyle makes a plain underlined input, optionally
 * masked for passwords. SetPicker turns the field into a non-focusable one whose taps open a
 * bottom dialog with a NumberPicker over a string array, and the chosen entry is written back into
 * Text. The shared IsPicker and _isPassword flags steer touch handling and decide which style pair
 * SetErrorMode and SetDefaultMode apply. In line mode, a tap on the right compound drawable clears
 * the text. The constructors that take a Context store it and apply the base font and colors, and
 * SetPicker, SetLineStyle and the dialog all read that stored context.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.CustomWidgets
{
    public class OutlineEditTextPrimary : TextInputEditText
    {
        private Context context;

        private bool _isPassword;
        private Dialog dialogPicker;
        private NumberPicker numberPicker;
        private Action<string> _pickerAction;
        private string[] _pickerArray;

        /// <summary>
        /// Index of the right-hand drawable in the left, top, right, bottom array returned by
        /// GetCompoundDrawables.
        /// </summary>
        private const int drawableRight = 2;

        /// <summary>
        /// Set only by SetPicker; once true, touches and mode switches follow the picker path.
        /// </summary>
        public bool IsPicker { get; protected set; }

        private Action _backClickAction;
        private TealiumViewType _tealiumViewType;
        private Application _application;
        private ButtonNoBackground button_ok;

        /// <summary>
        /// Runtime-created instance: context stays null and InitConfig is not run.
        /// </summary>
        protected OutlineEditTextPrimary(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        public OutlineEditTextPrimary(Context context) : base(context)
        {
            this.context = context;
            InitConfig();
        }

        public OutlineEditTextPrimary(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            InitConfig();
        }

        public OutlineEditTextPrimary(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            this.context = context;
            InitConfig();
        }

        /// <summary>
        /// In line mode with a right drawable present, every touch event that lands on that
        /// drawable is consumed here, so the base class never starts editing or moves the cursor.
        /// The text is cleared only on an Up inside the icon area; if the finger lifts elsewhere,
        /// the Up goes to the base class instead. Password fields and pickers are excluded, the
        /// picker's right drawable being the error icon set by SetPicker.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!_isPassword && !IsPicker && !(GetCompoundDrawables()[drawableRight] is null) &&
                IsTouchUpInsideView(this, (int) e.RawX, (int) e.RawY))
            {
                if (e.Action == MotionEventActions.Up)
                {
                    Text = string.Empty;
                }

                return true;
            }

            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// For the Back key, a registered callback runs and false is returned, so the key still
        /// reaches the input method and its default handling.
        /// </summary>
        public override bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
                if (_backClickAction != null)
                {
                    _backClickAction();
                    return false;
                }

            return base.OnKeyPreIme(keyCode, e);
        }

        /// <summary>
        /// Shared by the Context constructors: single line, no forced caps, regular standard font
        /// in dark text, a mid-grey hint and a visible cursor.
        /// </summary>
        private void InitConfig()
        {
            SetAllCaps(false);
            SetSingleLine(true);

            FontHelper.SetStyle(context, this, null, FontSizeType.Standard, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            SetHintTextColor(ColorHelper.MidGreyHex9C9C9C);
            SetCursorVisible(true);
        }

        public void SetCursorColor(Color color)
        {
            // When TextCursorDrawable is null the call does nothing; Multiply blends the color
            // with the cursor's existing pixels rather than replacing them.
            TextCursorDrawable?.SetColorFilter(color, PorterDuff.Mode.Multiply);
        }

        public void SetMaxLength(int maxLength)
        {
            // Existing filters are kept and the length filter is appended, so calling this twice
            // leaves both limits active and the smaller one wins.
            var filters = GetFilters().ToList();
            filters.Add(new InputFilterLengthFilter(maxLength));
            SetFilters(filters.ToArray());
        }

        /// <summary>
        /// Hit test in screen coordinates with a 10px slack on each side. Horizontally it compares
        /// the raw X against the view's on-screen right edge minus the drawable width. Vertically it
        /// spans the view's top plus its height, and h is the slack, not a height.
        /// </summary>
        private bool IsTouchUpInsideView(View view, int rx, int ry)
        {
            var l = new int[2];
            view.GetLocationOnScreen(l);

            int x = l[0],
                y = l[1],
                w = view.Height,
                h = 10;

            // With the view at screen x 100, width 300 and a right drawable 48 wide, raw X passes
            // this test from 342 (352 minus the 10 slack) through 410.
            if (rx + h < x + view.Width - GetCompoundDrawables()[drawableRight].Bounds.Width() || rx > x + view.Width + h) return false;

            // With the view at screen y 500 and height 60, raw Y passes from 490 through 570.
            if (ry + h < y || ry > y + w + h) return false;
            return true;
        }

        /// <summary>
        /// The action is held until FreeMemoryLeaks clears it and is only called from OnKeyPreIme.
        /// </summary>
        public void SetKeyboardBackClick(Action backClickAction)
        {
            _backClickAction = backClickAction;
        }

        internal void SetErrorMode()
        {
            if (IsPicker)
                SetPickerErrorMode();
            else
                SetLineErrorMode();
        }

        internal void SetDefaultMode()
        {
            if (IsPicker)
                SetPickerDefaultMode();
            else
                SetLineDefaultMode();
        }

        /// <summary>
        /// Drops the application, context and back callback this widget holds. After this call
        /// SetPicker, SetLineStyle and the picker dialog must not be used, because they read
        /// context.
        /// </summary>
        public void FreeMemoryLeaks()
        {
            _application = null;
            context = null;
            _backClickAction = null;

            // Removing by method group works here because PickerClick and Click_LineStyle were
            // added as method groups, and such delegates compare equal.
            Click -= PickerClick;
            if (button_ok != null) button_ok.Click -= ButtonOK_Click(null);
            FocusChange -= FocusChange_Event(_isPassword);
            Click -= Click_LineStyle;
        }

        #region Picker Style

        /// <summary>
        /// Precondition: defaultValIndex, when given, must be a valid index into pickerArray, since
        /// it is used without a bounds check. A null pickerArray still applies the picker look but
        /// leaves taps without a handler.
        /// </summary>
        public void SetPicker(string hint, string[] pickerArray, Action<string> pickerAction = null,
            int? defaultValIndex = null, Application application = null, TealiumViewType tealiumViewType = null)
        {
            _application = application;
            _tealiumViewType = tealiumViewType;

            IsPicker = true;
            _pickerArray = pickerArray;
            _pickerAction = pickerAction;

            // With focus turned off the keyboard does not open, so a tap raises Click and reaches
            // PickerClick instead.
            Focusable = false;
            FocusableInTouchMode = false;
            SetCursorVisible(false);

            if (hint != null) Hint = hint;

            if (defaultValIndex != null && pickerArray != null && pickerArray.Any())
            {
                // The hint is cleared when a default entry is shown, so removing the text later
                // leaves the field blank.
                Hint = string.Empty;
                Text = _pickerArray[(int) defaultValIndex];
            }

            // Padding order is left, top, right, bottom: 16dp on three sides and 12dp on the
            // right, next to the icon.
            SetPadding((int) context.GetDimension(Resource.Dimension.dimen_16dp_margin),
                (int) context.GetDimension(Resource.Dimension.dimen_16dp_margin),
                (int) context.GetDimension(Resource.Dimension.dimen_12dp_margin),
                (int) context.GetDimension(Resource.Dimension.dimen_16dp_margin));
            // The right drawable is the red exclamation icon; OnTouchEvent ignores it because
            // IsPicker is now true.
            SetCompoundDrawablesWithIntrinsicBounds(null, null,
                context.GetDrawableTint(Resource.Drawable.ic_error_exclamation, ColorHelper.RedHexD40918), null);

            SetBackgroundResource(Resource.Drawable.outline_edit_text_picker);

            // Call this once per view, because each call with an array subscribes PickerClick
            // again.
            if (pickerArray != null) Click += PickerClick;
        }

        private void PickerClick(object sender, EventArgs e)
        {
            // The default style is restored first, which also sends the Tealium view event when
            // tracking was configured.
            SetPickerDefaultMode();
            ShowPickerDialog(Text);
        }

        /// <summary>
        /// Only swaps the array used the next time the dialog opens; Text keeps its old value even
        /// if that value is not in the new array.
        /// </summary>
        public void UpdatePickerResource(string[] pickerArray)
        {
            _pickerArray = pickerArray;
        }

        private void ShowPickerDialog(string text)
        {
            // Nothing is shown unless the stored context is an Activity, because its
            // LayoutInflater builds the dialog view.
            if (context is Activity activity)
            {
                // A new dialog and OK button are built on every tap and kept in fields, so
                // ButtonOK_Click and FreeMemoryLeaks reach the latest ones.
                dialogPicker = new Dialog(context, Resource.Style.PickerDialogWhiteTheme);
                dialogPicker.SetTitle(AccessibilityResource.picker_open);
                var view = activity.LayoutInflater.Inflate(Resource.Layout.dialog_picker, null);
                dialogPicker.SetContentView(view);

                button_ok = view.FindViewById<ButtonNoBackground>(Resource.Id.pickerConfirm);
                button_ok.SetTextColor(context.GetColorStateList(Resource.Color.primary_button_text));
                button_ok.Text = StringResource.ok;
                button_ok.Click += ButtonOK_Click(null);

                numberPicker = view.FindViewById<NumberPicker>(Resource.Id.secondPicker);
                numberPicker.MinValue = 0;
                // Wheel values map one-to-one onto _pickerArray entries; with three items the
                // wheel runs from 0 to 2, and since wrapping is off it stops at both ends.
                numberPicker.MaxValue = _pickerArray.Length - 1;
                numberPicker.WrapSelectorWheel = false;
                numberPicker.SetDisplayedValues(_pickerArray);

                if (!string.IsNullOrWhiteSpace(text))
                {
                    // Exact, case-sensitive match on the current text; with no match the wheel
                    // keeps its starting position.
                    var index = Array.IndexOf(_pickerArray, text);
                    if (index > -1) numberPicker.Value = index;
                }

                dialogPicker.Window.SetGravity(GravityFlags.Bottom);
                // -1 and -2 are the layout constants for match-parent width and wrap-content
                // height, giving a full-width sheet at the bottom of the screen.
                dialogPicker.Window.SetLayout(-1, -2);
                dialogPicker.Show();

                // After 800 ms, TalkBack focus moves to the OK button, which gives the dialog time
                // to appear.
                DelayHelper.Delay(800, () => { TalkBackHelper.SendFocus(button_ok); });
            }
        }
        
        /// <summary>
        /// Returns a new handler on each call. With value null, the selection is read from
        /// numberPicker when OK is pressed, not when the handler is built. Picking index 1 of A, B,
        /// C sets Text to B, passes B to _pickerAction and closes the dialog.
        /// </summary>
        private EventHandler ButtonOK_Click(string value) =>
            new((c, e) =>
            {
                var selectedValue = value ?? _pickerArray[numberPicker.Value];
                Text = selectedValue;
                _pickerAction?.Invoke(selectedValue);

                dialogPicker?.Dismiss();
            });

        private void SetPickerDefaultMode()
        {
            // The view is tracked only when both the application and the view type were passed to
            // SetPicker.
            if (_application != null && _tealiumViewType != null)
                TealiumHelper.TrackView(_application, _tealiumViewType);

            SetHintTextColor(ColorHelper.LightGreyHexDCDCDE);
            SetTextColor(ColorHelper.DarkGreyHex6C6C6C);
            SetBackgroundResource(Resource.Drawable.outline_edit_text_picker);
        }

        private void SetPickerErrorMode()
        {
            var hintColor = ColorHelper.DarkRedHexD31820;
            // Color is a value type, so only this local copy gets alpha 80 of 255, about 31
            // percent opacity, while the text keeps the opaque red.
            hintColor.A = 80;
            SetHintTextColor(hintColor);
            SetTextColor(ColorHelper.DarkRedHexD31820);
            SetBackgroundResource(Resource.Drawable.outline_edit_text_picker_error);
        }

        #endregion

        #region Line Style

        /// <summary>
        /// isPassword switches the input type and masking. isMultiLine turns off single-line mode
        /// and keeps the current padding. A textSize of 0 keeps the current size; any other value
        /// is in sp. Each call adds another focus and click handler, so call it once per view.
        /// </summary>
        public void SetLineStyle(string hint = null, bool isPassword = false, bool isMultiLine = false,
            float textSize = 0)
        {
            _isPassword = isPassword;

            if (isPassword)
                InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;

            if (hint != null) Hint = hint;

            SetSingleLine(!isMultiLine);

            if (!isMultiLine)
                SetPadding((int) context.GetDimension(Resource.Dimension.dimen_16dp_margin),
                    (int) context.GetDimension(Resource.Dimension.dimen_12dp_margin),
                    (int) context.GetDimension(Resource.Dimension.dimen_12dp_margin),
                    (int) context.GetDimension(Resource.Dimension.dimen_12dp_margin));

            if (textSize != 0)
                SetTextSize(ComplexUnitType.Sp, textSize);

            // The background tint colors the underline dark grey in the normal state.
            BackgroundTintList = ColorStateList.ValueOf(ColorHelper.DarkGreyHex6C6C6C);

            if (isPassword) TransformationMethod = new PasswordTransformationMethod();

            // The password flag is captured per handler, so the end-icon rule follows the value
            // passed here and not later changes to _isPassword.
            FocusChange += FocusChange_Event(isPassword);
            Click += Click_LineStyle;
        }

        private void Click_LineStyle(object sender, EventArgs e)
        {
            SetLineDefaultMode();
        }

        /// <summary>
        /// Runs on both gaining and losing focus and clears any error styling. For non-password
        /// fields that have just lost focus, it hides the end icon of a TextInputLayout found two
        /// levels up, unless that layout's mode is -1.
        /// </summary>
        private EventHandler<View.FocusChangeEventArgs> FocusChange_Event(bool isPassword) =>
            new((c, e) =>
            {
                SetLineDefaultMode();
                if (!isPassword)
                    if (Parent.Parent is TextInputLayout textInputLayout && !HasFocus &&
                        textInputLayout.EndIconMode != -1)
                        textInputLayout.EndIconVisible = false;
            });

        /// <summary>
        /// Borderless variant with a transparent underline tint and a light-grey hint; unlike
        /// SetLineStyle, it wires no handlers and leaves the input type and line mode alone.
        /// </summary>
        public void SetClearLineStyle(string hint = null)
        {
            if (hint != null) Hint = hint;

            SetHintTextColor(ColorHelper.LightGreyHexDCDCDE);
            SetTextColor(ColorHelper.DarkGreyHex6C6C6C);
            SetPadding((int) context.GetDimension(Resource.Dimension.dimen_16dp_margin),
                (int) context.GetDimension(Resource.Dimension.dimen_12dp_margin),
                (int) context.GetDimension(Resource.Dimension.dimen_12dp_margin),
                (int) context.GetDimension(Resource.Dimension.dimen_12dp_margin));
            BackgroundTintList = ColorStateList.ValueOf(ColorHelper.ClearHex00FFFFFF);
        }

        private void SetLineDefaultMode()
        {
            SetHintTextColor(ColorHelper.MidGreyHex9C9C9C);
            SetTextColor(ColorHelper.BlackHex2A2A2D);
            BackgroundTintList = ColorStateList.ValueOf(ColorHelper.DarkGreyHex6C6C6C);
        }

        private void SetLineErrorMode()
        {
            // The error hint keeps the mid grey at alpha 80 (about 31 percent), while the text and
            // the underline turn dark red.
            var hintColor = ColorHelper.MidGreyHex9C9C9C;
            hintColor.A = 80;
            SetHintTextColor(hintColor);
            SetTextColor(ColorHelper.DarkRedHexD31820);
            BackgroundTintList = ColorStateList.ValueOf(ColorHelper.DarkRedHexD31820);
        }

        #endregion
    }
}
