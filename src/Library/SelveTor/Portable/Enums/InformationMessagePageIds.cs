namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Pages that show service messages; 0 means a page without messages.
    /// </summary>
    public enum InformationMessagePageIds
    {
        HomePage = 1,
        BookARedelivery,
        BuyAPostagePage,
        HelpAndSupport,
        MANAGEMYACCOUNT,
        MoreScreen,
        Onboarding,
        PurchaseHistory,
        REDELIVERY,
        TRACK_AN_ITEMS_PAGE
    }
}
