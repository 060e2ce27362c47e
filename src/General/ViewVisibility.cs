/*
 * Lists visibility states numbered 0 to 2, which differ from Android's own View visibility
 * constants.
 */
namespace SelveTor.Droid.General
{
    public enum ViewVisibility
    {
        Visible,
        Invisible,
        Gone
    }
}
