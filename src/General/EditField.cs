using System.ComponentModel;
using Android.Widget;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.General.Validators;

namespace SelveTor.Droid.General
{
    /// <summary>
    /// An edit text checked by one validation rule; every text change raises PropertyChanged so
    /// the screen can show the field's state.
    /// </summary>
    public abstract class ValidatedField<TInput> : INotifyPropertyChanged where TInput : EditText
    {
        private readonly Validator<string> validator;

        public TInput Input { get; }

        public string Value => Input?.Text ?? string.Empty;

        public bool IsValid => validator == null || validator.IsValid(Value);

        /// <summary>
        /// The rule's message while the value breaks it, otherwise null.
        /// </summary>
        public string ValidationError => IsValid ? null : validator.ValidationMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        protected ValidatedField(TInput input, Validator<string> validator)
        {
            Input = input;
            this.validator = validator;
            if (Input != null)
                Input.TextChanged += Input_TextChanged;
        }

        /// <summary>
        /// Detaches from the edit text so the view no longer holds this field.
        /// </summary>
        public void FreeMemoryLeaks()
        {
            if (Input != null)
                Input.TextChanged -= Input_TextChanged;
        }

        private void Input_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }
    }

    public class EditField : ValidatedField<EditTextPrimary>
    {
        public EditField(EditTextPrimary input, Validator<string> validator) : base(input, validator)
        {
        }
    }
}
