namespace SelveTor.Droid.Registration.ViewModels.LiveDataModels
{
    /// <summary>
    /// Asks the screen to validate its form; the screen answers through the view model's
    /// SetFormValid.
    /// </summary>
    public class FormValidationRequestLiveData : Java.Lang.Object
    {
        public bool ValidateForm { get; }

        public FormValidationRequestLiveData(bool triggerValidation)
        {
            ValidateForm = triggerValidation;
        }
    }
}
