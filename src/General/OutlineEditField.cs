/*
 * Pairs the outlined edit text with one string validator; the base class does all the text
 * tracking and validity checks.
 */
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.General.Validators;

namespace SelveTor.Droid.General
{
    /// <summary>
    /// The outlined variant of EditField.
    /// </summary>
    public class OutlineEditField : ValidatedField<OutlineEditTextPrimary>
    {
        public OutlineEditField(OutlineEditTextPrimary input, Validator<string> validator) : base(input, validator)
        {
        }
    }
}
