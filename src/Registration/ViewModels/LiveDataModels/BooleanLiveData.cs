/*
 * Wraps one bool so it can be posted through LiveData as a Java object.
 */
namespace SelveTor.Droid.Registration.ViewModels.LiveDataModels
{
    public class BooleanLiveData : Java.Lang.Object
    {
        public bool Value { get; }

        public BooleanLiveData(bool value)
        {
            Value = value;
        }
    }
}
