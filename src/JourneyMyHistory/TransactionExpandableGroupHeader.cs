/*
 * Holds the title, subtitle, three FieldInfo values and total price for a transaction group
 * header, as a Java.Lang.Object subclass.
 */
using Java.Lang;

namespace SelveTor.Droid.JourneyMyHistory
{
    public class TransactionExpandableGroupHeader : Java.Lang.Object
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public FieldInfo Info_One { get; set; }
        public FieldInfo Info_Two { get; set; }
        public FieldInfo Info_Three { get; set; }
        public string Price_Total { get; set; }
    }
}
