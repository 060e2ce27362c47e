/*
 * Maps an image name to a video reference id through the shared PennyBlackManager instance's
 * ARStampVideos dictionary. A blank name, a missing manager, dictionary or key, or a null entry or
 * id all give an empty string.
 */
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Portable.Models.WebService;
using SelveTor.Droid.JourneyPennyBlack;

namespace SelveTor.Droid.ArStamps.Views
{
    public static class ImageNameToReferenceMapper
    {
        public static string Map(string imageName)
        {
            var reference = string.Empty;

            if (!string.IsNullOrWhiteSpace(imageName))
            {
                if (PennyBlackManager.Instance?.ARStampVideos != null)
                {
                    if (PennyBlackManager.Instance.ARStampVideos.TryGetValue(imageName, out ApiARStampVideo apiARStampVideo))
                    {
                        return apiARStampVideo?.VideoReferenceId ?? string.Empty;
                    }
                }
                
            }
            return reference;
        }
    }
}
