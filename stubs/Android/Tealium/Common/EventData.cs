// Stand-in for the Tealium analytics SDK: an event the app hands to it (the stand-in only records).
using System.Collections.Generic;

namespace Tealium.Common
{
    public class EventData
    {
        public string Title { get; set; }

        public Dictionary<string, string> Data { get; set; } = new();
    }
}
