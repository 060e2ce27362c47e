/*
 * Declares a settable property that holds bottom sheet dialog content data.
 */
namespace SelveTor.Droid.JourneyTrackAnItem
{
    public interface IBottomSheetDialogContent
    {
        BottomSheetDialogContent BottomSheetInfoData { get; set; }
    }
}
