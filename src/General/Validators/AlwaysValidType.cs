/*
 * A validator that accepts every value, including null.
 */
namespace SelveTor.Droid.General.Validators
{
    public class AlwaysValidType<T> : Validator<T>
    {
        public override bool IsValid(T value)
        {
            return true;
        }
    }
}
