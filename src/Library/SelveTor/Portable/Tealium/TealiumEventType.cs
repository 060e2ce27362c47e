using System.Collections.Generic;

namespace Library.SelveTor.Portable.Tealium
{
    /// <summary>
    /// An action recorded on a view: the view's page name, the event's name and any extra data.
    /// </summary>
    public class TealiumEventType
    {
        public string PageName { get; }

        public string EventName { get; }

        public Dictionary<string, string> Data { get; }

        public TealiumEventType(string pageName, string eventName, Dictionary<string, string> data = null)
        {
            PageName = pageName;
            EventName = eventName;
            Data = data ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// A link on one view that opens another journey; the label is the link's text.
        /// </summary>
        public static TealiumEventType BuildInternalJourneyLinkEvent(TealiumViewType from, TealiumViewType to, string label)
        {
            return new TealiumEventType(from?.PageName, "InternalJourneyLink",
                new Dictionary<string, string> { { "link_to", to?.PageName }, { "label", label } });
        }

        public override string ToString() => PageName + ":" + EventName;
    }
}
