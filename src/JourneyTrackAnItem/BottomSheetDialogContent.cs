namespace SelveTor.Droid.JourneyTrackAnItem
{
    /// <summary>
    /// What a screen's information sheet shows (DeliveryInfoFragment reads it from its host).
    /// </summary>
    public class BottomSheetDialogContent
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
