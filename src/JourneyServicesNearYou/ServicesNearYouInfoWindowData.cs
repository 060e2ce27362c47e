using Android.Graphics;
using Library.SelveTor.Portable.Models.WebService;

namespace SelveTor.Droid.JourneyServicesNearYou
{
    /// <summary>
    /// What a location's pin carries in its tag: the texts of its info window and the location.
    /// </summary>
    public class ServicesNearYouInfoWindowData : Java.Lang.Object
    {
        public string Title { get; set; }
        public int? ImageDrawableInt { get; set; }
        public string OpenTitle { get; set; }
        public Color OpeningColor { get; set; }
        public string Time { get; set; }
        public string CollectionTimeCovidMessage { get; set; }
        public string Distance { get; set; }
        public OfficeLocation OfficeLocation { get; set; }
    }
}
