using Android.Text;
using Google.Android.Material.TextField;
using SelveTor.Droid.General.Validators;
using System.Collections.Generic;
using System.Linq;

namespace SelveTor.Droid.General.Validators
{
    /// <summary>
    /// Class to handle input validation and error presentation.
    /// After the you use "AddInput" with a validation rule, handling of the validation is done automatically.
    /// It uses TextChanged event to change input state from invalid to valid state while the user is inputting.
    /// You can implement as many validation rules per input as you want and manually run a validation in your code.
    /// In this case, InputValidator will return a message corresponding to the first invalid rule.
    /// </summary>
    public class InputValidator
    {
        /// <summary>
        /// An input to be validated.
        /// </summary>
        MaterialTextInput Input;
        /// <summary>
        /// List of validation rules.
        /// </summary>
        List<Validator<string>> validationRules;
        /// <summary>
        /// Indicator of whether the input is currently valid.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Performs validation rules on a input.
        /// </summary>
        public void AddInput(MaterialTextInput input, List<Validator<string>> validationRule)
        {
            // The rule list is kept by reference, not copied. Calling this again replaces the
            // earlier input, but its TextChanged handler stays attached.
            validationRules = validationRule;
            Input = input;

            Input.Input.TextChanged += Input_TextChanged;
        }

        /// <summary>
        /// Detaches the TextChanged handler so the validator does not keep a reference to the view
        /// after it goes away.
        /// </summary>
        public void FreeMemoryLeaks()
        {
            if(Input != null && Input.Input != null)
            {
                Input.Input.TextChanged -= Input_TextChanged;
            }
        }
        /// <summary>
        /// Performs validation rules on a input.
        /// </summary>
        public void AddInput(MaterialTextInput input, Validator<string> validationRule)
        {
            AddInput(input, new List<Validator<string>>() { validationRule });
        }

        /// <summary>
        /// Runs validation rules on a input and stores the result in "IsValid" field.
        /// Shows the message corresponding to the first invalid rule.
        /// </summary>
        public void Validate()
        {
            // Focus is cleared before checking, so the error is shown on a field that is no longer
            // being edited.
            Input.Input.ClearFocus();

            List<string> errorMessages = new List<string>();
            foreach(var validationRule in validationRules)
            {
                if(!validationRule.IsValid(Input.Input.Text))
                {
                    // A null message becomes a single space, so the error state still appears.
                    errorMessages.Add(validationRule.ValidationMessage ?? " ");
                }
            }

            if(errorMessages.Any())
            {
                IsValid = false;
                // Only the first failing rule's message is shown, in the order the rules were
                // given.
                Input.SetInvalid(errorMessages.FirstOrDefault());
            }
            else
            {
                IsValid = true;
                Input.SetValid();
            }
        }

        public void ResetValidation()
        {
            // This changes only the flag; the input's visual state is left as it is.
            IsValid = true;
        }

        /// <summary>
        /// Changes material input's state to "valid"
        /// </summary>
        private void Input_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit puts the input back to valid until Validate runs again.
            if (sender is TextInputEditText inputEdit)
            {
                Input.SetValid();
            }
        }
    }
}
