/*
 * Groups an image key string with two Sceneform anchor nodes and an ExoPlayer instance as plain
 * settable properties, with no logic of its own.
 */
using Google.AR.Sceneform;
using Library.SelveTor.Shared.Helper;
using Com.Google.Android.Exoplayer2;
using Google.AR.Sceneform.Rendering;
using SelveTor.Droid.JourneyPennyBlack;
using Library.SelveTor.Portable.Models.WebService;

namespace SelveTor.Droid.ArStamps.Views
{
    public class DetectedImage
    {
        public string ImageKey { get; set; }
        public AnchorNode PlayAnchor { get; set; }
        public AnchorNode VideoScreenAnchor { get; set; }
        public SimpleExoPlayer Player { get; set; }

    }
}
