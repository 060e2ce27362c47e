using System;
using System.ComponentModel;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Google.Android.Material.TextField;
using SelveTor.Droid.HelperGeneral;

namespace SelveTor.Droid.General
{
    /// <summary>
    /// A material text field: the layout shows the error, the edit text holds the value. Value
    /// changes are raised as PropertyChanged; validators mark it valid or invalid.
    /// </summary>
    public class MaterialTextInput : INotifyPropertyChanged
    {
        private readonly TextInputLayout layout;

        public TextInputEditText Input { get; }

        /// <summary>
        /// The state last set by SetValid or SetInvalid; a new field counts as valid.
        /// </summary>
        public bool IsValid { get; set; } = true;

        private string value;

        /// <summary>
        /// The field's text, trimmed; follows the widget as it changes, and a value set here is
        /// written into the field (a pre-filled or cleaned value shows).
        /// </summary>
        public string Value
        {
            get => value;
            set
            {
                this.value = value;
                if (Input != null && Input.Text?.Trim() != value)
                {
                    Input.Text = value;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <param name="action">Runs each time the field gains focus.</param>
        public MaterialTextInput(TextInputLayout layout, TextInputEditText input, Action action = null)
        {
            this.layout = layout;
            Input = input;

            if (Input != null)
            {
                value = Input.Text?.Trim();
                Input.TextChanged += (s, e) =>
                {
                    value = Input.Text?.Trim();
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                };
                if (action != null)
                    Input.FocusChange += (s, e) => { if (e.HasFocus) action(); };
            }
        }

        public void SetValid()
        {
            IsValid = true;
            if (layout != null)
            {
                layout.Error = null;
                layout.ErrorEnabled = false;
            }
        }

        public void SetInvalid(string message)
        {
            IsValid = false;
            if (layout != null)
            {
                layout.ErrorEnabled = true;
                layout.Error = message;
            }
        }

        public void SetMaxLength(int maxLength) => AddFilter(new InputFilterLengthFilter(maxLength));

        public void SetInputAllCaps() => AddFilter(new InputFilterAllCaps());

        public void SetKeyboardAllCaps() => Input.InputType = InputTypes.ClassText | InputTypes.TextFlagCapCharacters;

        public void SetKeyboardFirstCap() => Input.InputType = InputTypes.ClassText | InputTypes.TextFlagCapSentences;

        /// <summary>
        /// A keyboard with the number row, for values that mix letters and digits.
        /// </summary>
        public void SetKeyboardAphaNumeric() => Input.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;

        public void SetCursorColor(Color color)
        {
            if (VersionHelper.CheckSystemVersion(BuildVersionCodes.Q))
                Input.TextCursorDrawable?.SetTint(color);
        }

        public void SetEndIconDrawable(int drawableId)
        {
            layout.EndIconMode = TextInputLayout.EndIconCustom;
            layout.SetEndIconDrawable(drawableId);
            layout.EndIconVisible = true;
        }

        public void HideEndIconDrawable() => layout.EndIconVisible = false;

        public void HideErrorDrawable() => layout.ErrorIconDrawable = null;

        private void AddFilter(IInputFilter filter)
        {
            Input.SetFilters((Input.GetFilters() ?? Array.Empty<IInputFilter>()).Append(filter).ToArray());
        }
    }
}
