/*
 * Validates a group of MaterialTextInput fields together and shows one shared outcome. Either
 * every field is marked valid, or every field shows a blank error while OnErrorMessageChanged
 * reports each field's message. After Validate has run, typing or focus changes clear the error
 * state again.
 */
using Android.Text;
using Android.Views;
using Google.Android.Material.TextField;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelveTor.Droid.General.Validators
{
    /// <summary>
    /// Validation for a chain of inputs with the same validation criteria.
    /// Used mostly for password and confirm password form pair.
    /// </summary>
    public class ChainedInputValidator
    {
        /// <summary>
        /// Each entry holds the field, its rule, and the message raised through
        /// OnErrorMessageChanged when the chain fails.
        /// </summary>
        private List<(MaterialTextInput, Validator<string>, string)> chainItems = new List<(MaterialTextInput, Validator<string>, string)>();
        public bool IsValid { get; private set; }
        public EventHandler<string> OnErrorMessageChanged;

        public void AddInput(MaterialTextInput input, Validator<string> validationRule, string errorMessage = " ")
        {
            chainItems.Add((input, validationRule, errorMessage));
        }

        /// <summary>
        /// Manually runs validation for all of the inputs in the chain.
        /// </summary>
        public void Validate()
        {
            // IsValid starts false and becomes true as soon as any one field's rule passes. For
            // example, with two fields where only the second passes, the result is true and both
            // fields are marked valid.
            IsValid = false;

            foreach (var (input, validationRule, _) in chainItems)
            {
                IsValid = IsValid || validationRule.IsValid(input.Input.Text);

                input.Input.ClearFocus();
                // The listeners are attached here rather than in AddInput, so errors are cleared
                // while typing only after Validate has run.
                input.Input.FocusChange += Input_FocusChange;
                input.Input.TextChanged += Input_TextChanged;
            }

            foreach (var (input, _, errorMessage) in chainItems)
            {
                if (IsValid)
                {
                    input.SetValid();
                }
                else
                {
                    // The field itself shows a blank error. The message text goes out through the
                    // event once per field, so the last field's message is the final one raised.
                    input.SetInvalid(" ");
                    OnErrorMessageChanged?.Invoke(this, errorMessage);
                }
            }
        }
        private void Input_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextInputEditText input)
            {
                // While the user types, the focused field is reset to valid, or every field is
                // reset when none is focused. A null message is raised to clear the shared error
                // text.
                bool noInputIsFocused = chainItems.All(x => !x.Item1.Input.IsFocused);
                foreach (var (focusedinput, _, _) in chainItems)
                {
                    if (focusedinput.Input.IsFocused || noInputIsFocused)
                    {
                        focusedinput.SetValid();
                        OnErrorMessageChanged?.Invoke(this, null);
                    }
                }
            }
        }
        private void Input_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (sender is TextInputEditText input)
            {
                // Any focus change resets every field that is not currently focused.
                foreach (var (blurredInput, _, _) in chainItems)
                {
                    if (!blurredInput.Input.IsFocused)
                    {
                        blurredInput.SetValid();
                    }
                }
            }
        }
    }
}
