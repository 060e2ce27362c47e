namespace SelveTor.Droid.General.Validators
{
    /// <summary>
    /// ValidationMessage is null unless a subclass sets it.
    /// </summary>
    public abstract class Validator<T>
    {
        /// <summary>
        /// Gets a message, returned by "InputValidator" when this validation rule is invalid.
        /// Can be null. In that case default error title will be returned.
        /// </summary>
        public string ValidationMessage { get; protected set; }

        public abstract bool IsValid(T value);
    }
}
