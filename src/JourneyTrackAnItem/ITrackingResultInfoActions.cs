/*
 * Declares a single action that shows a print or save dialog.
 */
namespace SelveTor.Droid.JourneyTrackAnItem
{
    public interface ITrackingResultInfoActions
    {
        void ShowPrintSaveDialog();
    }
}
