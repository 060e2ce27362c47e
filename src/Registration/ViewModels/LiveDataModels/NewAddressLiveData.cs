namespace SelveTor.Droid.Registration.ViewModels.LiveDataModels
{
    /// <summary>
    /// An address the user confirmed and that is ready to be saved.
    /// </summary>
    public class NewAddressLiveData : Java.Lang.Object
    {
        public AddressDetails NewAddress { get; }

        public NewAddressLiveData(AddressDetails newAddress)
        {
            NewAddress = newAddress;
        }
    }
}
