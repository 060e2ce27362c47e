/*
 * Declares a pair of callbacks that disable and then re-enable back navigation.
 */
namespace SelveTor.Droid.Activities
{
    public interface IJavascriptBackNavEventHandler
    {
        void DisableBackNavigation();
        void EnableBackNavigation();
    }
}
