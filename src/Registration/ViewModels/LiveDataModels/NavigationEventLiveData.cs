namespace SelveTor.Droid.Registration.ViewModels.LiveDataModels
{
    /// <summary>
    /// A navigation the view model asks the screen to make.
    /// </summary>
    public class NavigationEventLiveData : Java.Lang.Object
    {
        public NavigationEvent Event { get; }

        public NavigationEventLiveData(NavigationEvent navigationEvent)
        {
            Event = navigationEvent;
        }
    }
}
