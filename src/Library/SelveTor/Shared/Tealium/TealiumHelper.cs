/*
 * Builds each analytics payload from a page name, the global variables and any extra values, then
 * sends it to the shared Tealium instance as a view or an event. The last tracked view is
 * remembered, so errors without a title and Back presses are credited to that page. Null views,
 * events and errors are ignored.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Tealium.Global;

namespace Library.SelveTor.Shared.Tealium
{
    /// <summary>
    /// Records the app's views, events and errors with the analytics SDK, each with the global
    /// variables. A screen without a view (null) records nothing.
    /// </summary>
    public static class TealiumHelper
    {
        /// <summary>
        /// Set only by TrackView and null until the first view, which leaves page_name null for
        /// Back presses and untitled errors.
        /// </summary>
        private static TealiumViewType lastView;

        private static Dictionary<string, object> Data(string pageName, Dictionary<string, string> extra)
        {
            var data = new Dictionary<string, object> { { "page_name", pageName } };
            foreach (var item in TealiumGlobalVariables.Instance.Variables)
            {
                // Later writes win: a global variable overrides page_name if it shares the key,
                // and extra values override both.
                data[item.Key] = item.Value;
            }
            if (extra != null)
            {
                foreach (var item in extra)
                {
                    data[item.Key] = item.Value;
                }
            }
            return data;
        }

        public static Task TrackView(Application application, TealiumViewType view, Dictionary<string, string> data = null)
        {
            if (view != null)
            {
                lastView = view;
                TealiumGlobalVariables.Instance.Tealium.TrackView(view.PageName, Data(view.PageName, data));
            }
            return Task.CompletedTask;
        }

        public static void TrackEvent(Application application, TealiumEventType tealiumEvent, Dictionary<string, string> data = null)
        {
            if (tealiumEvent != null)
            {
                // The event's own data goes in first, then the caller's data, which wins on equal
                // keys.
                var eventData = Data(tealiumEvent.PageName, tealiumEvent.Data);
                foreach (var item in data ?? new Dictionary<string, string>())
                {
                    eventData[item.Key] = item.Value;
                }
                TealiumGlobalVariables.Instance.Tealium.TrackEvent(tealiumEvent.EventName, eventData);
            }
        }

        public static void TrackError(Application application, NetworkError error)
        {
            if (error != null)
            {
                // The error's title names the page when it is set, otherwise the last view's page;
                // TealiumErrorCode is preferred over ErrorCode.
                TealiumGlobalVariables.Instance.Tealium.TrackEvent("Error", Data(error.Title ?? lastView?.PageName, new Dictionary<string, string>
                {
                    { "error_code", error.TealiumErrorCode ?? error.ErrorCode },
                    { "error_message", error.Message }
                }));
            }
        }

        /// <summary>
        /// The device's Back, on the view shown last.
        /// </summary>
        public static void TrackBackButton()
        {
            TealiumGlobalVariables.Instance.Tealium.TrackEvent("BackButton", Data(lastView?.PageName, null));
        }
    }
}
