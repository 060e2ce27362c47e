/*
 * Single-line text field that can be turned into one of three styles after construction: a picker,
 * an underline field or a box field. SetPicker turns off focus, so a tap opens a bottom dialog
 * with a NumberPicker over a string array; the chosen item is written into Text and passed to a
 * callback. SetErrorMode and SetDefaultMode recolor the field, going through IsPicker to the
 * picker or underline variants. The line and box styles attach handlers that restore default
 * colors, and an optional callback runs when Back reaches the field before the input method.
 */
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
using AndroidX.Core.Content;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using System;
using System.Linq;

namespace SelveTor.Droid.CustomWidgets;

public class EditTextPrimary : EditText
{
    private readonly Context context;
    /// <summary>
    /// A new dialog is made on each ShowPickerDialog call, and the OK handler dismisses that newest
    /// one.
    /// </summary>
    private Dialog dialogPicker;
    /// <summary>
    /// Assigned in ShowPickerDialog. The OK handler reads its Value to index _pickerArray.
    /// </summary>
    private NumberPicker numberPicker = null!;
    private Action<string>? _pickerAction;
    private string[]? _pickerArray;
    /// <summary>
    /// Set by SetPicker. It decides whether SetErrorMode and SetDefaultMode use the picker colors
    /// or the underline colors.
    /// </summary>
    public bool IsPicker { get; protected set; }
    private const int drawableRight = 2;
    private Action? _backClickAction;
    private TealiumViewType? _tealiumViewType;
    private Application? _application;

    protected EditTextPrimary(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {}

    public EditTextPrimary(Context context) : base(context)
    {
        this.context = context;
        InitConfig();
    }

    public EditTextPrimary(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        this.context = context;
        InitConfig();
    }

    public EditTextPrimary(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        this.context = context;
        InitConfig();
    }

    public EditTextPrimary(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        this.context = context;
        InitConfig();
    }

    public override bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e)
    {
        // Returning false leaves the key unconsumed, so normal Back handling still follows the
        // callback. With no callback set, the base behavior applies.
        if (keyCode == Keycode.Back && _backClickAction != null)
        {
            _backClickAction();
            return false;
        }
        return base.OnKeyPreIme(keyCode, e);
    }

    private void InitConfig()
    {
        this.SetAllCaps(false);
        this.SetSingleLine();
        FontHelper.SetStyle(context, this, null, FontSizeType.Small, FontFaceType.Regular,
            ColorHelper.DarkGreyHex6C6C6C);
        SetHintTextColor(ColorHelper.MidGreyHex9C9C9C);
        this.SetCursorVisible(true);
    }

    public void SetMaxLength(int maxLength)
    {
        // Replaces every existing input filter with this one length filter, so any filters set
        // earlier are dropped.
        SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxLength) });
    }

    public void SetKeyboardBackClick(Action backClickAction)
    {
        _backClickAction = backClickAction;
    }

    internal void SetErrorMode()
    {
        // Picker fields swap their background drawable and colors. Other fields change their
        // colors and the background tint.
        if (IsPicker)
        {
            SetPickerErrorMode();
            return;
        }

        SetLineErrorMode();
    }

    internal void SetDefaultMode()
    {
        if (IsPicker)
        {
            SetPickerDefaultMode();
            return;
        }

        SetLineDefaultMode();
    }

    public void SetPicker(string? hint, string[]? pickerArray, Action<string>? pickerAction = null,
        int? defaultValIndex = null, Application? application = null, TealiumViewType? tealiumViewType = null)
    {
        _application = application;
        _tealiumViewType = tealiumViewType;
        IsPicker = true;
        _pickerArray = pickerArray;
        _pickerAction = pickerAction;
        // With both focus flags off, a tap does not open the keyboard. It becomes a Click, which
        // opens the picker dialog below.
        Focusable = false;
        FocusableInTouchMode = false;
        SetCursorVisible(false);
        if (!(hint is null))
            Hint = hint;

        // The index must lie within pickerArray. For example, {"A","B"} with index 1 shows "B" and
        // clears the hint; an index of 2 would throw IndexOutOfRangeException.
        if (defaultValIndex != null && pickerArray != null && pickerArray.Any())
        {
            Hint = string.Empty;
            Text = _pickerArray[defaultValIndex.Value];
        }

        //Icon
        SetPadding((int)ResourcesHelper.GetDimension(context, Resource.Dimension.EditTextPaddingPicker), 0,
            (int)ResourcesHelper.GetDimension(context, Resource.Dimension.EditTextPaddingPicker), 0);
        // Inside this method, this local variable hides the class constant of the same name.
        Drawable drawableRight = ResourcesHelper.GetDrawableTint(context, Resource.Drawable.ic_arrow_down_grey,
            ColorHelper.RedHexD40918);
        // SetCompoundDrawables uses the bounds already on the drawable, unlike the IntrinsicBounds
        // variant, so the bounds are set here to the drawable's minimum size.
        drawableRight.SetBounds(0, 0, drawableRight.MinimumWidth, drawableRight.MinimumHeight);
        SetCompoundDrawables(null, null, drawableRight, null);
        SetBackgroundResource(Resource.Drawable.edit_text_red_linear);
        // With a null array the field gets the arrow and red underline but no click handler and no
        // default colors, so taps open nothing. UpdatePickerResource alone does not add the
        // handler.
        if (pickerArray != null)
        {
            // SetPickerDefaultMode also sends a Tealium view track when both application and view
            // type were given.
            SetPickerDefaultMode();
            Click += (_, _) =>
            {
                // Passes the current Text so the dialog can preselect the item that matches it.
                ShowPickerDialog(Text);
            };
        }
    }

    public void UpdatePickerResource(string[] pickerArray)
    {
        // Only replaces the array used by the next dialog. Text keeps its old value even if that
        // value is missing from the new array.
        _pickerArray = pickerArray;
    }

    private void ShowPickerDialog(string? text)
    {
        // An Activity is needed for its LayoutInflater. With any other context, taps do nothing.
        if (context is Activity activity)
        {
            dialogPicker = new Dialog(context, Resource.Style.PickerDialogTheme);
            dialogPicker.SetTitle(AccessibilityResource.picker_open);
            var view = activity.LayoutInflater.Inflate(Resource.Layout.dialog_picker, null);
            dialogPicker.SetContentView(view);

            var button_ok = view.FindViewById<ButtonNoBackground>(Resource.Id.button_ok);
            button_ok.SetTextColor(ResourcesHelper.GetColorStateList(context, Resource.Color.ButtonPrimaryTextColor));
            button_ok.Text = StringResource.done;
            button_ok.Click += (_, _) =>
            {
                // Picker values run from 0 to Length - 1, so Value indexes the array directly.
                // Text is set before the callback runs, so the callback sees the field already
                // updated.
                var result = _pickerArray[numberPicker.Value];
                Text = result;
                _pickerAction?.Invoke(result);
                dialogPicker.Dismiss();
            };
            numberPicker = view.FindViewById<NumberPicker>(Resource.Id.numberPicker);
            numberPicker.MinValue = 0;
            // For example, three items give the range 0 to 2. Wrapping is off, so scrolling stops
            // at the first and last items.
            numberPicker.MaxValue = _pickerArray.Length - 1;
            numberPicker.WrapSelectorWheel = false;
            numberPicker.SetDisplayedValues(_pickerArray);
            // If Text is blank or not found in the array, the picker stays at its starting
            // position.
            if (!string.IsNullOrWhiteSpace(text))
            {
                var index = Array.IndexOf(_pickerArray, text);
                if (index > -1)
                    numberPicker.Value = index;
            }

            // Anchors the dialog to the bottom of the screen at full width, with its height sized
            // to the content.
            dialogPicker.Window.SetGravity(GravityFlags.Bottom);
            dialogPicker.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            dialogPicker.Show();
                
            // After a delay of 800 through DelayHelper, TalkBack focus moves to the OK button of
            // the dialog now showing.
            DelayHelper.Delay(800, () => { TalkBackHelper.SendFocus(button_ok); });
        }
    }

    private void SetPickerDefaultMode()
    {
        // Both values come from SetPicker. SetDefaultMode also routes here for pickers, so each
        // return to default mode sends another track.
        if (_application != null && _tealiumViewType != null)
        {
            TealiumHelper.TrackView(_application, _tealiumViewType);
        }

        SetHintTextColor(ColorHelper.BlackHex2A2A2D);
        SetTextColor(ColorHelper.BlackHex2A2A2D);
        SetBackgroundResource(Resource.Drawable.edit_text_red_linear);
    }

    private void SetPickerErrorMode()
    {
        var tintColor = ColorHelper.DarkRedHexD31820;
        // Alpha 80 of 255 is about 31% opacity, so the hint shows a faded error red while the text
        // uses the same red at full strength.
        tintColor.A = 80;
        SetHintTextColor(tintColor);
        SetTextColor(ColorHelper.DarkRedHexD31820);
        SetBackgroundResource(Resource.Drawable.edit_text_red_linear_error);
    }

    #region Line

    /// <summary>
    /// Each call adds new FocusChange and Click handlers that restore the default underline colors.
    /// As a result, colors from SetErrorMode last only until the next focus change or tap.
    /// </summary>
    public void SetLineStyle(string? hint = null, bool isPassword = false, bool isMultiLine = false)
    {
        if (!(hint is null))
            Hint = hint;

        // Multi-line fields keep their existing padding. Single-line fields get 10 pixels on the
        // left and the EditTextPaddingPicker dimension on the right.
        SetSingleLine(!isMultiLine);
        if (!isMultiLine)
        {
            SetPadding(10, 0, (int)ResourcesHelper.GetDimension(context, Resource.Dimension.EditTextPaddingPicker), 0);
        }

        //color
        BackgroundTintList = ColorStateList.ValueOf(ColorHelper.DarkGreyHex6C6C6C);

        if (isPassword)
        {
            // Only masks the characters shown on screen; the input type is not changed here.
            TransformationMethod = new PasswordTransformationMethod();
        }

        FocusChange += (_, _) =>
        {
            SetLineDefaultMode();
            // Looks two levels up for a TextInputLayout, while the box style looks only at the
            // direct parent. When focus leaves and the layout has an end icon, that icon is
            // hidden.
            if (this.Parent?.Parent is TextInputLayout textInputLayout)
            {
                if (!HasFocus && textInputLayout.EndIconMode != TextInputLayout.EndIconNone)
                {
                    textInputLayout.EndIconVisible = false;
                }
            }

        };
        Click += (_, _) =>
        {
            SetLineDefaultMode();
        };
    }

    /// <summary>
    /// Sets colors, padding and tint once and attaches no handlers. SetErrorMode and SetDefaultMode
    /// later replace the ClearHex00FFFFFF tint with their own.
    /// </summary>
    public void SetClearLineStyle(string? hint = null)
    {
        if (!(hint is null))
            Hint = hint;

        //color
        SetHintTextColor(ColorHelper.LightGreyHexDCDCDE);
        SetTextColor(ColorHelper.DarkGreyHex6C6C6C);
        SetPadding(10, 0, (int)ResourcesHelper.GetDimension(context, Resource.Dimension.EditTextPaddingPicker), 0);
        BackgroundTintList = ColorStateList.ValueOf(ColorHelper.ClearHex00FFFFFF);
    }

    /// <summary>
    /// Used by the line style handlers and by SetDefaultMode for every field that is not a picker,
    /// including box and clear-line fields.
    /// </summary>
    private void SetLineDefaultMode()
    {
        SetHintTextColor(ColorHelper.MidGreyHex9C9C9C);
        SetTextColor(ColorHelper.DarkGreyHex6C6C6C);
        BackgroundTintList = ColorStateList.ValueOf(ColorHelper.DarkGreyHex6C6C6C);
    }

    private void SetLineErrorMode()
    {
        var tintColor = ColorHelper.DarkRedHexD31820;
        tintColor.A = 80;
        SetHintTextColor(tintColor);
        SetTextColor(ColorHelper.DarkRedHexD31820);
        BackgroundTintList = ColorStateList.ValueOf(ColorHelper.DarkRedHexD31820);
    }

    #endregion

    #region Box

    /// <summary>
    /// Uses the edittext_box_linear drawable instead of an underline tint. Its handlers reset only
    /// the hint and text colors, to black text rather than the dark grey of the line style.
    /// </summary>
    public void SetBoxStyle(string? hint = null, bool isPassword = false, bool isMultiLine = false)
    {
        if (!(hint is null))
            Hint = hint;

        SetBackgroundResource(Resource.Drawable.edittext_box_linear);
        SetSingleLine(!isMultiLine);
        if (!isMultiLine)
        {
            SetPadding((int)ResourcesHelper.GetDimension(context, Resource.Dimension.EditTextPaddingPicker), 0, (int)ResourcesHelper.GetDimension(context, Resource.Dimension.EditTextPaddingPicker), 0);
        }

        if (isPassword)
        {
            TransformationMethod = new PasswordTransformationMethod();
        }

        FocusChange += (_, _) =>
        {
            SetHintTextColor(ColorHelper.MidGreyHex9C9C9C);
            SetTextColor(ColorHelper.BlackHex000000);
            if (Parent is TextInputLayout textInputLayout)
            {
                if (!HasFocus && textInputLayout.EndIconMode != TextInputLayout.EndIconNone)
                {
                    textInputLayout.EndIconVisible = false;
                }
            }
        };

        Click += (_, _) =>
        {
            SetHintTextColor(ColorHelper.MidGreyHex9C9C9C);
            SetTextColor(ColorHelper.BlackHex000000);
        };
    }
    #endregion
}
