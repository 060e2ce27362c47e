namespace Library.SelveTor.Portable.Tealium.ViewTypes
{
    /// <summary>
    /// The purchase history view, with the events of an order's details.
    /// </summary>
    public class TealiumViewTypePurchaseHistoryOrderDetails : TealiumViewType
    {
        public TealiumViewTypePurchaseHistoryOrderDetails(string pageName) : base(pageName)
        {
        }

        public TealiumEventType RequestRefundEvent => Event();

        public TealiumEventType AddToCalendarEvent => Event();
    }
}
