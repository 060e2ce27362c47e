/*
 * Declares a callback that reports the selected count whenever the selection changes.
 */
namespace Library.CameraScanner.Droid.Interface
{
    public interface ITrackDelete
    {
        public void OnSelectionChanged(int selectedCount);
    }
}
