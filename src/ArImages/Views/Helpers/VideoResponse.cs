/*
 * Holds the result handed to the view for one video request: a success flag, error text, and the
 * stream path, id and title.
 */
namespace SelveTor.Droid.ArImages.Views.Helpers
{
    public class VideoResponse
    {
        public bool IsSuccess { get; set; }
        public string LicenseManifestURL { get; set; }
        public string VideoPath { get; set; }
        public string Token { get; set; }
        public string ErrorMessage { get; set; }
        public string Id { get; set; }
        public string Title { get; set; }
    }
}
