namespace Library.SelveTor.Portable.Tealium.ViewTypes
{
    /// <summary>
    /// A guest's tracking result (with or without the proof of delivery), with its name editing event.
    /// </summary>
    public class TealiumViewTypeAnonTrackAnItemResult : TealiumViewType
    {
        public TealiumViewTypeAnonTrackAnItemResult(string pageName) : base(pageName)
        {
        }

        public TealiumEventType EditYourItemEvent => Event();
    }
}
