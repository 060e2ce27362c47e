/*
 * The members have no explicit numbers, so they count up from None = 0 in declaration order.
 * Inserting a member anywhere but the end shifts every later value.
 */
namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Which footer a screen shows; it travels between screens by name.
    /// </summary>
    public enum FooterViewType
    {
        /// <summary>
        /// With value 0, None is what an unset field of this type holds.
        /// </summary>
        None,
        BookARedeliveryAnon,
        Close,
        Courier,
        Default,
        EmptyFooter,
        Find,
        GuestHome,
        GuestRedelivery,
        GuestRedeliveryInflight_PostcodeCheck,
        GuestStamps,
        /// <summary>
        /// The postcode verify screen uses this value for guests and TrackAnItem for logged-in
        /// users.
        /// </summary>
        GuestTrackAnItem,
        Help,
        HelpAndSupport,
        Hide,
        Home,
        HomePageContainer,
        Journey,
        More,
        MoreActions,
        MoreInformation,
        MyAccount,
        News,
        Nothing,
        Own,
        Primary,
        Redelivery,
        RedeliveryBook,
        RedeliveryInflight,
        RedeliveryPreferences,
        Redelivery_GuestPostcodeCheck,
        Revert,
        Send,
        SendAnItem,
        ServicesNearYou,
        ServicesNearYouFooter,
        Stamps,
        Track,
        TrackAnItem,
        TrackAnItemAnonymous,
        Undefined,
        deliveries,
        footerViewTypeGuestNotYou,
        footerViewTypeGuestNotYouUpdateDeliveryOptions
    }
}
