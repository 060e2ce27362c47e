using Android.Graphics;

namespace SelveTor.Droid.JourneyMyHistory
{
    /// <summary>
    /// A line of an order-details header: its text and, when set, its colour.
    /// </summary>
    public class FieldInfo
    {
        public string TextVal { get; set; }
        public Color? TextColor { get; set; }
    }
}
