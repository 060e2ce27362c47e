namespace Library.SelveTor.Portable.Models.MyAccount
{
    public class ChangePasswordRequestModel
    {
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
    }

    public class PersonalDetailsRequestModel
    {
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    public class ContactNumbersRequestModel
    {
        public string MobileNumber { get; set; }
        public string HomeNumber { get; set; }
    }

    public class DeleteAccountRequestModel
    {
        public string Password { get; set; }
    }

    /// <summary>
    /// An address sent for update; AddressEdited tells the server whether any field differs from
    /// the stored address, so preferences tied to it can be dropped.
    /// </summary>
    public class UpdateUserAddressRequestModel : UserAddressModel
    {
        public bool AddressEdited { get; set; }
    }
}
