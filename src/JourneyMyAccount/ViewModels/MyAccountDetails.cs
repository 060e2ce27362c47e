namespace SelveTor.Droid.JourneyMyAccount.ViewModels
{
    /// <summary>
    /// The signed-in user's details. Instance is what the account screens show and compare edits
    /// with; other instances carry fresh details from the server to them.
    /// </summary>
    public class MyAccountDetails : Java.Lang.Object
    {
        public static MyAccountDetails Instance { get; } = new MyAccountDetails();

        public string Email { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string MobileNumber { get; set; } = string.Empty;
        public string HomeNumber { get; set; } = string.Empty;

        /// <summary>
        /// Forgets the details, when the user logs out.
        /// </summary>
        public void Reset()
        {
            Email = Title = FirstName = LastName = MobileNumber = HomeNumber = string.Empty;
        }
    }
}
