namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Pages opened in the external browser.
    /// </summary>
    public enum ExternalBrowserLinkType
    {
        AcceptableIdAtPostOffice,
        ManageDeliveries,
        RedeliveryCantBeDelivered,
        RedeliveryHelpAndAdvice,
        RedeliveryLostCard,
        SomethingForYouCard
    }
}
