/*
 * Gives each analytics view a single shared instance, keyed by the name of the static property
 * that asks for it, and lets any view build the events and errors recorded against it. A static
 * property calls View or View<T>. That method gets the property's own name through
 * CallerMemberName, looks it up in a process-wide concurrent dictionary, and creates the view on
 * first use; the name becomes PageName. Instance properties and methods call Event or Error in the
 * same way, so their member name becomes the event name or the analytics error code, paired with
 * this view's PageName. Views are cached for the life of the process, while each read of an event
 * or error member builds a new object. Renaming any member therefore changes what analytics
 * receives.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium.ViewTypes;

namespace Library.SelveTor.Portable.Tealium
{
    /// <summary>
    /// A screen or dialog as analytics names it. The static members are the app's views (one
    /// instance each, named after the member); the instance members build the events and errors
    /// recorded on that view, named after the member too.
    /// </summary>
    public class TealiumViewType : ITealiumViewTypeEditAddress
    {
        /// <summary>
        /// Process-wide cache of views, keyed by the calling member's name; entries are never
        /// removed. When threads race on a new key, GetOrAdd may run its factory more than once,
        /// but only one instance is stored and every caller gets that one. So a static view
        /// property returns the same object on every read.
        /// </summary>
        private static readonly ConcurrentDictionary<string, TealiumViewType> views = new();

        /// <summary>
        /// Sent to analytics as the view's name and copied into every event and error this instance
        /// builds. For cached views it equals the static property's name; for example, Home gives
        /// "Home".
        /// </summary>
        public string PageName { get; }

        /// <summary>
        /// Calling this directly bypasses the cache. The new instance carries the given PageName
        /// but is a different object from the one the static property of that name returns.
        /// </summary>
        public TealiumViewType(string pageName)
        {
            PageName = pageName;
        }

        /// <summary>
        /// CallerMemberName fills name with the calling static property. So Accessibility =&gt;
        /// View() looks up "Accessibility" and, on first use, stores a plain TealiumViewType with
        /// that PageName. If a caller passed null explicitly, the dictionary lookup would throw
        /// ArgumentNullException.
        /// </summary>
        private static TealiumViewType View([CallerMemberName] string name = null) => views.GetOrAdd(name, n => new TealiumViewType(n));

        /// <summary>
        /// Same lookup as View, for views that need a subclass. Activator.CreateInstance needs T to
        /// have a public constructor taking the page name string. The cast on return requires the
        /// cached entry to be a T, so a name must always be requested with the same type. An entry
        /// first stored as another type would make this throw InvalidCastException.
        /// </summary>
        private static T View<T>([CallerMemberName] string name = null) where T : TealiumViewType
        {
            // The key is also the constructor argument, so a cached view's PageName always equals
            // its key.
            return (T)views.GetOrAdd(name, n => (T)System.Activator.CreateInstance(typeof(T), n));
        }

        /// <summary>
        /// An event of this view; the name drops the member's "Event" suffix.
        /// </summary>
        protected TealiumEventType Event(Dictionary<string, string> data = null, [CallerMemberName] string name = null)
        {
            // AddressEvent gives "Address", while AddANewPaperReceipt and EventIAmReceiving don't
            // end with the suffix and keep their full names. The range name[..^"Event".Length]
            // removes exactly five characters from the end. A null name, possible only when a
            // subclass passes one explicitly, would throw here.
            string eventName = name.EndsWith("Event") ? name[..^"Event".Length] : name;
            // Each call returns a new event object. When data is null, TealiumEventType
            // substitutes an empty dictionary, so events without extra data still carry a non-null
            // Data.
            return new TealiumEventType(PageName, eventName, data);
        }

        /// <summary>
        /// CallerMemberName makes the calling property's name the analytics code. Unlike Event, no
        /// suffix or prefix is removed, so ErrorAccountLocked records "ErrorAccountLocked".
        /// </summary>
        private NetworkError Error(string message, [CallerMemberName] string name = null)
        {
            // Only Title, Message and TealiumErrorCode are set here. ErrorCode, statusCode,
            // HttpStatusCode and anonTokenType keep their defaults. RequestDateTime takes the time
            // of this call from NetworkError's initializer, so each read of an error property
            // yields a fresh object with a fresh timestamp.
            return new NetworkError { Title = PageName, Message = message, TealiumErrorCode = name };
        }

        /// <summary>
        /// The extra data of a view shown because of an error.
        /// </summary>
        public static Dictionary<string, string> GetPageErrorMessage(string message, string errorType)
        {
            // A null message becomes an empty string, but errorType is stored as given, so a null
            // type stays null in the dictionary. The method is static, so it doesn't depend on any
            // particular view instance.
            return new Dictionary<string, string> { { "page_error_message", message ?? string.Empty }, { "page_error_type", errorType } };
        }

        /// <summary>
        /// The conversion recorded with the redelivery confirmation: the option chosen and how
        /// many items, of which types.
        /// </summary>
        public static Dictionary<string, string> GetRedeliveryConfirmationConversionProduct(global::Library.SelveTor.Portable.Models.WebService.RedeliveryModel model)
        {
            // Each value falls back to an empty string when model is null. For example,
            // NumberOfItems "2" and ItemTypeNameList ["Letter", "Parcel"] give product_quantity
            // "2" and product_category "Letter,Parcel", joined with no space. A null list gives an
            // empty category, and product_option is whatever RedeliveryWhereType's ToString
            // returns.
            return new Dictionary<string, string>
            {
                { "product_name", StringResource.redelivery },
                { "product_option", model?.RedeliveryWhereType.ToString() ?? string.Empty },
                { "product_quantity", model?.NumberOfItems ?? string.Empty },
                { "product_category", string.Join(",", model?.ItemTypeNameList ?? new List<string>()) }
            };
        }

        /// <summary>
        /// Returns only PageName, so logging a view shows just its name, whereas
        /// TealiumEventType.ToString adds ":" and the event name.
        /// </summary>
        public override string ToString() => PageName;

        /// <summary>
        /// Each static view property reaches the cache through View(), so its own name is the page
        /// name. Because property names are unique within the class, no two views can share a page
        /// name.
        /// </summary>
        public static TealiumViewType Accessibility => View();
        /// <summary>
        /// Names are passed through unchanged, underscores included, so both "Anon_LandingPage" and
        /// "AnonArSpecialStampsViewsReached" appear as written.
        /// </summary>
        public static TealiumViewType Anon_LandingPage => View();
        public static TealiumViewType AnonArSpecialStampsViewsReached => View();
        public static TealiumViewType AnonArSpecialStampsViewsRemaining => View();
        public static TealiumViewType AnonCounterfeitStampChecker => View();
        public static TealiumViewType AnonCounterfeitStampsQuotaReached => View();
        /// <summary>
        /// The Anon-prefixed redelivery views and their counterparts without the prefix, such as
        /// RedeliveryInflight_BookARedelivery, are separate cache entries with distinct page names,
        /// because the key is the full member name.
        /// </summary>
        public static TealiumViewType AnonRedeliveryInflight_BookARedelivery => View();
        public static TealiumViewType AnonRedeliveryInflight_BookARedelivery_ThankYou => View();
        public static TealiumViewType AnonRedeliveryInflight_ChooseASafeplace => View();
        public static TealiumViewType AnonRedeliveryInflight_ChooseASafeplace_ThankYou => View();
        public static TealiumViewType AnonRedeliveryInflight_ChooseAnOffice => View();
        public static TealiumViewType AnonRedeliveryInflight_CollectFromDeliveryOffice => View();
        public static TealiumViewType AnonRedeliveryInflight_CollectFromPostOffice_ThankYou => View();
        public static TealiumViewType AnonRedeliveryInflight_CollectYourParcel_ThankYou => View();
        public static TealiumViewType AnonRedeliveryInflight_DeliverToAnotherAddress_Details => View();
        public static TealiumViewType AnonRedeliveryInflight_DeliverToAnotherAddress_Select => View();
        public static TealiumViewType AnonRedeliveryInflight_DeliverToAnotherAddress_ThankYou => View();
        public static TealiumViewType AnonRedeliveryInflight_DeliverToMyAddress => View();
        public static TealiumViewType AnonRedeliveryInflight_DeliverToMyAddress_ThankYou => View();
        public static TealiumViewType AnonRedeliveryInflight_DisplayOptions => View();
        public static TealiumViewType AnonRedeliveryInflight_DisplayOptions_AlreadySubmitted => View();
        public static TealiumViewType AnonRedeliveryInflight_PostcodeCheck => View();
        public static TealiumViewType AnonRedeliveryInflight_TryMyNeighbour => View();
        public static TealiumViewType AnonRedeliveryInflight_TryMyNeighbour_ThankYou => View();
        public static TealiumViewType Anon_PromoPage => View();
        public static TealiumViewType Anon_TrackAnItemResultAliasOverlay => View();
        /// <summary>
        /// Anon_TrackAnItemResultHidePod and Anon_TrackAnItemResultShowPod are cached as
        /// TealiumViewTypeAnonTrackAnItemResult instances but typed as the base class here. Callers
        /// need a cast to reach that subclass's own members.
        /// </summary>
        public static TealiumViewType Anon_TrackAnItemResultHidePod => View<TealiumViewTypeAnonTrackAnItemResult>();
        public static TealiumViewType Anon_TrackAnItemResultShowPod => View<TealiumViewTypeAnonTrackAnItemResult>();
        public static TealiumViewType Anon_TrackAnItemResultVerifyPostcode => View();
        public static TealiumViewType Anon_TrackAnItemResultVerifyPostcodeErrorState => View();
        public static TealiumViewType Anon_TrackAnItemResultVerifyPostcodeServerErrorDialog => View();
        public static TealiumViewType Anon_TrackAnItemSearch => View();
        public static TealiumViewType Anon_TrackAnItemSearchError => View();
        public static TealiumViewType ArSpecialStampsVideoComplete => View();
        public static TealiumViewType BarcodedStampsFeedback => View();
        public static TealiumViewType CSPUpdateAddress => View();
        public static TealiumViewType ChangePassword => View();
        public static TealiumViewType ChangePasswordError => View();
        public static TealiumViewType ConsumerCollectionsLandingPage => View();
        public static TealiumViewType ContactDetails => View();
        public static TealiumViewType ContactDetailsError => View();
        public static TealiumViewType CounterfeitStampChecker => View();
        public static TealiumViewType CounterfeitStampCheckerBarcodeNotFound => View();
        public static TealiumViewType CounterfeitStampCheckerBarcodeScanErrorDialog => View();
        public static TealiumViewType FindAPostcodeOrAddress => View();
        public static TealiumViewType CustomerServicePoint => View();
        public static TealiumViewType DeleteAccount => View();
        public static TealiumViewType DeleteAccountAuthentication => View();
        public static TealiumViewType DeleteAccountAuthenticationError => View();
        public static TealiumViewType DeliveryFeedback => View();
        public static TealiumViewType DeliveryPreferencesAddSafeplace => View();
        public static TealiumViewType DeliveryPreferencesAddressForcedUpdate => View();
        public static TealiumViewType DeliveryPreferencesAddressManualUpdate => View();
        public static TealiumViewType DeliveryPreferencesAddressUpdateDialog => View();
        public static TealiumViewType DeliveryPreferencesAndAddress => View();
        public static TealiumViewType DeliveryPreferencesConfirmDeleteDialog => View();
        public static TealiumViewType DeliveryPreferencesDeletedDialog => View();
        public static TealiumViewType DeliveryPreferencesNotAvailable1Dialog => View();
        public static TealiumViewType DeliveryPreferencesOtherErrorsDialog => View();
        public static TealiumViewType DeliveryPreferencesServerErrorDialog => View();
        public static TealiumViewType DeliveryPreferencesTermsAndConditions => View();
        public static TealiumViewType DeliveryPreferencesUpdateSafeplace => View();
        public static TealiumViewType DeliveryPreferencesUpdateSafeplaceOptOut => View();
        public static TealiumViewType DeliveryPreferencesUpdatedAddressNoDpDialog => View();
        public static TealiumViewType DeliveryPreferencesUpdatedAddressWithDpDialog => View();
        public static TealiumViewType DeliveryPreferencesUpdatedDialog => View();
        public static TealiumViewType DeliveryPreferencesUpdatedOptedOutDialog => View();
        public static TealiumViewType DeliveryPreferencesValidSafeplaceDialog => View();
        public static TealiumViewType EditAddress => View();
        public static TealiumViewType Footer => View();
        public static TealiumViewType HelpAndSupport => View();
        public static TealiumViewType Home => View();
        public static TealiumViewType HomeGetInstantDeliveryNotifications => View();
        public static TealiumViewType Login => View();
        public static TealiumViewType ManageAccount => View();
        public static TealiumViewType MessageCentre => View();
        public static TealiumViewType More => View();
        public static TealiumViewType More_LeaveFeedback => View();
        public static TealiumViewType More_Settings => View();
        public static TealiumViewType Onboarding_1 => View();
        public static TealiumViewType Onboarding_2 => View();
        public static TealiumViewType Onboarding_3 => View();
        public static TealiumViewType Onboarding_3_Delivery_Preferences => View();
        public static TealiumViewType Onboarding_4 => View();
        public static TealiumViewType PersonalDetails => View();
        public static TealiumViewType PersonalDetailsError => View();
        public static TealiumViewType ProofOfPosting_FinalCertificate => View();
        public static TealiumViewType ProofOfPosting_LandingPage => View();
        public static TealiumViewType ProofOfPosting_PendingCertificate => View();
        public static TealiumViewType ProofOfPostingPreviewPageOne => View();
        public static TealiumViewType ProofOfPostingPreviewPageThree => View();
        public static TealiumViewType ProofOfPostingPreviewPageTwo => View();
        /// <summary>
        /// PurchaseHistory and PurchaseHistoryOrderDetails are two separate cache entries of the
        /// same subclass. They are exposed with the subclass type, so its members are reachable
        /// without a cast.
        /// </summary>
        public static TealiumViewTypePurchaseHistoryOrderDetails PurchaseHistory => View<TealiumViewTypePurchaseHistoryOrderDetails>();
        public static TealiumViewType PurchaseHistoryCameraConsent => View();
        public static TealiumViewType PurchaseHistoryCancelCollectionDialog => View();
        public static TealiumViewType PurchaseHistoryInternetErrorDialog => View();
        public static TealiumViewTypePurchaseHistoryOrderDetails PurchaseHistoryOrderDetails => View<TealiumViewTypePurchaseHistoryOrderDetails>();
        public static TealiumViewType PurchaseHistoryOtherErrorDialog => View();
        public static TealiumViewType PurchaseHistoryReceiptDeletedDialog => View();
        public static TealiumViewType PurchaseHistoryRequestRefund => View();
        public static TealiumViewType PurchaseHistoryViewQrCodeDialog => View();
        public static TealiumViewType Redelivery => View();
        public static TealiumViewType RedeliveryInflight_AnotherAddressDetails => View();
        public static TealiumViewType RedeliveryInflight_BookARedelivery => View();
        public static TealiumViewType RedeliveryInflight_BookARedelivery_ThankYou => View();
        public static TealiumViewType RedeliveryInflight_ChooseASafeplace => View();
        public static TealiumViewType RedeliveryInflight_ChooseASafeplace_ThankYou => View();
        public static TealiumViewType RedeliveryInflight_ChooseAnOffice => View();
        public static TealiumViewType RedeliveryInflight_CollectFromDeliveryOffice => View();
        public static TealiumViewType RedeliveryInflight_CollectFromPostOffice_ThankYou => View();
        public static TealiumViewType RedeliveryInflight_CollectYourParcel_ThankYou => View();
        public static TealiumViewType RedeliveryInflight_DeliverToAnotherAddress_Details => View();
        public static TealiumViewType RedeliveryInflight_DeliverToAnotherAddress_Select => View();
        public static TealiumViewType RedeliveryInflight_DeliverToAnotherAddress_ThankYou => View();
        public static TealiumViewType RedeliveryInflight_DeliverToMyAddress => View();
        public static TealiumViewType RedeliveryInflight_DeliverToMyAddress_ThankYou => View();
        public static TealiumViewType RedeliveryInflight_DisplayOptions_AlreadySubmitted => View();
        public static TealiumViewType RedeliveryInflight_PostcodeCheck => View();
        public static TealiumViewType RedeliveryInflight_TryMyNeighbour => View();
        public static TealiumViewType RedeliveryInflight_TryMyNeighbour_ThankYou => View();
        public static TealiumViewType Redelivery_AddressOnCard => View();
        public static TealiumViewType Redelivery_Confirmation => View();
        public static TealiumViewType Redelivery_History => View();
        public static TealiumViewType Redelivery_MultiItemOption => View();
        public static TealiumViewType Redelivery_ItemDetails => View();
        public static TealiumViewType Redelivery_OrderSummary => View();
        public static TealiumViewType Redelivery_PostOfficeAddress => View();
        public static TealiumViewType Redelivery_TrackingReferenceError => View();
        public static TealiumViewType Redelivery_WhenToDeliver => View();
        public static TealiumViewType Redelivery_WhereToDeliver => View();
        public static TealiumViewType Registration => View();
        public static TealiumViewType ScanYourBarcodedStamp => View();
        public static TealiumViewType ScanYourBarcodedStampAddVideoMessageError => View();
        public static TealiumViewType ScanYourBarcodedStampError => View();
        public static TealiumViewType ScanYourBarcodedStampErrorNotAbleToReadStamp => View();
        public static TealiumViewType ScanYourBarcodedStampOnboardingFinal => View();
        public static TealiumViewType ScanYourBarcodedStampSendingOrReceivingMessage => View();
        public static TealiumViewType SendAnItem => View();
        public static TealiumViewType ServicesNearYou => View();
        public static TealiumViewType ServicesNearYouFilters => View();
        public static TealiumViewType ServicesNearYouPostOfficePopup => View();
        public static TealiumViewType ServicesNearYouPostboxLocation => View();
        public static TealiumViewType TrackAnItem => View();
        public static TealiumViewType TrackAnItemResultVerifyPostcode => View();
        public static TealiumViewType TrackAnItemResultVerifyPostcodeErrorState => View();
        public static TealiumViewType TrackAnItemResultVerifyPostcodeServerErrorDialog => View();
        public static TealiumViewType TrackAnItem_ButtonSwipe => View();
        public static TealiumViewType TrackAnItem_EditAlias => View();
        public static TealiumViewType TrackAnItem_Error => View();
        public static TealiumViewType TrackAnItem_RecentlyTrackedItems => View();
        public static TealiumViewType TrackAnItem_Result => View();
        public static TealiumViewType TrackAnItem_Result_LiveTracking => View();
        public static TealiumViewType TrackingSurvey => View();
        public static TealiumViewType UpdateAddress => View();
        public static TealiumViewType UpdateAddressError => View();
        public static TealiumViewType VerifyEmail => View();

        /// <summary>
        /// Event properties are instance members, so any view can produce any of them. Each read
        /// builds a new TealiumEventType carrying this view's PageName, unlike the views
        /// themselves, which are cached. AddANewPaperReceipt doesn't end in "Event", so its event
        /// name is the whole member name.
        /// </summary>
        public TealiumEventType AddANewPaperReceipt => Event();
        public TealiumEventType AddressAndDeliveryPreferencesEvent => Event();
        public TealiumEventType AddressEvent => Event();
        public TealiumEventType AddressSearchEvent => Event();
        public TealiumEventType AmendCollectionEvent => Event();
        public TealiumEventType AppTermsOfUseEvent => Event();
        public TealiumEventType ApplyEvent => Event();
        public TealiumEventType ArrangeCollectionEvent => Event();
        public TealiumEventType AvailableDateEvent => Event();
        public TealiumEventType BackEvent => Event();
        public TealiumEventType BasketEvent => Event();
        public TealiumEventType BrowseTransformersStampsAndCollectiblesEvent => Event();
        public TealiumEventType CallEvent => Event();
        public TealiumEventType CameraEvent => Event();
        public TealiumEventType CancelCollectionEvent => Event();
        public TealiumEventType CancelEvent => Event();
        public TealiumEventType ChangeConsentPreferencesEvent => Event();
        public TealiumEventType ClearEvent => Event();
        public TealiumEventType ClickEvent => Event();
        public TealiumEventType ChooseYourSafeplaceEvent => Event();
        public TealiumEventType CloseChangePasswordEvent => Event();
        public TealiumEventType CloseEvent => Event();
        public TealiumEventType ConfirmYourEmailEvent => Event();
        public TealiumEventType ConfirmationEvent => Event();
        public TealiumEventType ContactNumbersEvent => Event();
        /// <summary>
        /// Continue and ContinueEvent produce identical events, with event name "Continue" and no
        /// data. GuestLogin and GuestLoginEvent likewise both give "GuestLogin".
        /// </summary>
        public TealiumEventType Continue => Event();
        public TealiumEventType ContinueEvent => Event();
        public TealiumEventType CustomerServicePointCloseEvent => Event();
        public TealiumEventType CustomerServicePointEvent => Event();
        public TealiumEventType CustomerServicePointUpdateAddressEvent => Event();
        public TealiumEventType DeleteAccountEvent => Event();
        public TealiumEventType DeleteEvent => Event();
        public TealiumEventType DeleteHistoryEvent => Event();
        public TealiumEventType DeleteSafeplaceEvent => Event();
        public TealiumEventType DeliveryTermsAndConditionsEvent => Event();
        public TealiumEventType DoneEvent => Event();
        public TealiumEventType DontAllowEvent => Event();
        public TealiumEventType DownloadEvent => Event();
        public TealiumEventType EditAddressEvent => Event();
        public TealiumEventType EditEvent => Event();
        /// <summary>
        /// These four members carry the word as a prefix, which Event leaves in place. So
        /// EventTryAgain records "EventTryAgain", which is distinct from the "TryAgain" that
        /// TryAgainEvent records.
        /// </summary>
        public TealiumEventType EventIAmReceiving => Event();
        public TealiumEventType EventIAmSending => Event();
        public TealiumEventType EventTryAgain => Event();
        public TealiumEventType EventViewMessage => Event();
        public TealiumEventType FeedbackEvent => Event();
        public TealiumEventType FindAddressEvent => Event();
        public TealiumEventType FindEvent => Event();
        public TealiumEventType FindNearestDropOffEvent => Event();
        public TealiumEventType FindOutMoreEvent => Event();
        public TealiumEventType ForgottenPasswordEvent => Event();
        public TealiumEventType GetNotifiedEvent => Event();
        public TealiumEventType GetProofOfPostingEvent => Event();
        public TealiumEventType GetStartedEvent => Event();
        public TealiumEventType GuestHomeEvent => Event();
        public TealiumEventType GuestLogin => Event();
        public TealiumEventType GuestLoginEvent => Event();
        public TealiumEventType GuestRedeliveryEvent => Event();
        public TealiumEventType GuestRegisterEvent => Event();
        /// <summary>
        /// GuestRegistration keeps its full name, so it records "GuestRegistration", while
        /// GuestRegisterEvent records "GuestRegister".
        /// </summary>
        public TealiumEventType GuestRegistration => Event();
        public TealiumEventType GuestScanABarcodeEvent => Event();
        public TealiumEventType GuestStampsEvent => Event();
        public TealiumEventType GuestTrackAnItemEvent => Event();
        public TealiumEventType GuestTrackEvent => Event();
        public TealiumEventType GuestTryAnotherStampEvent => Event();
        public TealiumEventType HomeEvent => Event();
        public TealiumEventType HowDoISubmitAClaimEvent => Event();
        public TealiumEventType INeedHelpWithMyRedeliveryEvent => Event();
        public TealiumEventType LatestServiceUpdatesEvent => Event();
        public TealiumEventType LegalEvent => Event();
        public TealiumEventType LocationEvent => Event();
        public TealiumEventType LoginEvent => Event();
        public TealiumEventType LoginRegisterEvent => Event();
        public TealiumEventType LogoutEvent => Event();
        public TealiumEventType MarketingPreferencesEvent => Event();
        public TealiumEventType MaybeLaterEvent => Event();
        public TealiumEventType MessageCentreEvent => Event();
        public TealiumEventType MissedYourDeliveryEvent => Event();
        public TealiumEventType MoreEvent => Event();
        public TealiumEventType MyAccountEvent => Event();
        public TealiumEventType MyItemHasntArrivedYetEvent => Event();
        public TealiumEventType NextEvent => Event();
        /// <summary>
        /// OKEvent and OkEvent record "OK" and "Ok"; the names differ only by case and arrive as
        /// two different event names.
        /// </summary>
        public TealiumEventType OKEvent => Event();
        public TealiumEventType OkEvent => Event();
        public TealiumEventType OkFirstAttemptEvent => Event();
        public TealiumEventType OkLastAttemptEvent => Event();
        public TealiumEventType OpenEvent => Event();
        public TealiumEventType OrderDetailsEvent => Event();
        public TealiumEventType PasswordEvent => Event();
        public TealiumEventType PersonalDetailsEvent => Event();
        public TealiumEventType PostcodeSearchEvent => Event();
        public TealiumEventType PostcodeTooltipEvent => Event();
        public TealiumEventType PurchaseHistoryEvent => Event();
        public TealiumEventType ReadTrackingNumberEvent => Event();
        public TealiumEventType ReceiptDetailsEvent => Event();
        public TealiumEventType SafeplaceEvent => Event();
        public TealiumEventType SaveChangePasswordEvent => Event();
        public TealiumEventType SaveContactDetailsEvent => Event();
        public TealiumEventType SaveEvent => Event();
        public TealiumEventType SavePersonalDetailsEvent => Event();
        public TealiumEventType ScanABarcodedStampEvent => Event();
        public TealiumEventType ScanBarcodeEvent => Event();
        public TealiumEventType SendEvent => Event();
        public TealiumEventType SendSimilarItemEvent => Event();
        public TealiumEventType SettingsEvent => Event();
        public TealiumEventType ShareEvent => Event();
        public TealiumEventType ShowMeHowItWorksEvent => Event();
        public TealiumEventType SubmitEvent => Event();
        public TealiumEventType SustainabilityEvent => Event();
        public TealiumEventType TogglePaperReceiptsEvent => Event();
        public TealiumEventType TogglePurchaseHistoryEvent => Event();
        public TealiumEventType TooltipEvent => Event();
        public TealiumEventType TrackAnotherItemEvent => Event();
        public TealiumEventType TrackEvent => Event();
        public TealiumEventType TrackThisItemEvent => Event();
        public TealiumEventType TrackedItemEvent => Event();
        public TealiumEventType TryAgainEvent => Event();
        public TealiumEventType TryAgainInternetConnectionDroppedEvent => Event();
        public TealiumEventType TryAnotherStampEvent => Event();
        public TealiumEventType UpdateEvent => Event();
        public TealiumEventType UseOfSafeplaceTermsAndConditionEvent => Event();
        public TealiumEventType VerifyEmptyPostcodeEvent => Event();
        public TealiumEventType VerifyEvent => Event();
        public TealiumEventType VerifyFirstAttemptEvent => Event();
        public TealiumEventType VerifyLastAttemptEvent => Event();
        public TealiumEventType ViewLabelEvent => Event();
        public TealiumEventType ViewLiveTrackingEvent => Event();
        public TealiumEventType ViewMoreEvent => Event();
        public TealiumEventType ViewProofOfPostageEvent => Event();
        public TealiumEventType ViewQrCodeEvent => Event();

        /// <summary>
        /// Each error property passes a resource text as the message. The member name, "Error"
        /// prefix included, becomes TealiumErrorCode, and Title is this view's PageName.
        /// </summary>
        public NetworkError ErrorAccountLocked => Error(StringResource.you_have_used_all_of_your_attempts_today);
        public NetworkError ErrorCurrentPasswordDoesNotMatch => Error(StringResource.your_current_password_does_not_match_our_records);
        public NetworkError ErrorEnterAtleastOne => Error(StringResource.at_least_one_field_required);
        public NetworkError ErrorEnterRequiredInformation => Error(StringResource.please_enter_the_required_information);
        public NetworkError ErrorInvalidEmail => Error(StringResource.please_enter_a_valid_email_address);
        public NetworkError ErrorInvalidMobileNumber => Error(StringResource.please_enter_a_valid_uk_phone_);
        public NetworkError ErrorInvalidTrackingNumber => Error(StringResource.please_enter_a_valid_tracking_number);
        /// <summary>
        /// This is the only error here whose message is a literal string rather than a
        /// StringResource entry.
        /// </summary>
        public NetworkError ErrorNoRedeliveryHistory => Error("You have no redelivery history yet.");
        public NetworkError ErrorParcelForceOnlineTrackingUnavailable => Error(StringResource.online_tracking_is_not_);
        public NetworkError ErrorParcelForceReferenceNumber => Error(StringResource.the_reference_number_you_ve_);
        public NetworkError ErrorPasswordMustContain => Error(StringResource.make_sure_your_password_contains_all_);
        public NetworkError ErrorRequiredOnDateIChoose => Error(StringResource.please_select_the_required_information);
        public NetworkError ErrorRequiredTrackingNumber => Error(StringResource.please_enter_a_tracking_code);
        public NetworkError ErrorSomethingWentWrong => Error(StringResource.something_went_wrong_);
        public NetworkError ErrorSomethingWentWrongNoInternetConnection => Error(StringResource.something_went_wrong_please_check_);
        public NetworkError ErrorYourPasswordDoesNotMatch => Error(StringResource.your_password_does_not_match_our_records);
        /// <summary>
        /// Same message as ErrorInvalidTrackingNumber; only the recorded code differs,
        /// "InvalidTrackingNumber" against "ErrorInvalidTrackingNumber".
        /// </summary>
        public NetworkError InvalidTrackingNumber => Error(StringResource.please_enter_a_valid_tracking_number);

        /// <summary>
        /// The code recorded is this method's name, "ErrorLoginUnauthorisedWithAttempts", whatever
        /// attemptsText holds.
        /// </summary>
        public NetworkError ErrorLoginUnauthorisedWithAttempts(string attemptsText)
        {
            // When attemptsText is null or empty, Trim removes the trailing space after the fixed
            // sentence, since null concatenates as an empty string. With "You have 2 attempts
            // left." the message is the fixed sentence, one space, then that text.
            return Error(("The email address or password you entered is incorrect. " + attemptsText).Trim());
        }

        /// <summary>
        /// Both CarouselSwipeEvent overloads record the event name "CarouselSwipe"; this one keys
        /// the data by text and the other by position. Here text and suffix are joined with no
        /// separator, so "Offers" and "_2" give "Offers_2".
        /// </summary>
        public TealiumEventType CarouselSwipeEvent(string text, string suffix) => Event(new() { { "carousel_text", text + suffix } });

        /// <summary>
        /// position is written with int.ToString, so 3 is recorded as "3" under carousel_position.
        /// </summary>
        public TealiumEventType CarouselSwipeEvent(int position) => Event(new() { { "carousel_position", position.ToString() } });

        /// <summary>
        /// Records both the item's text and its link under the event name "CarouselClick".
        /// </summary>
        public TealiumEventType CarouselClickEvent(string text, string link) => Event(new() { { "carousel_text", text }, { "link", link } });

        /// <summary>
        /// Only the length of the instructions is sent, not their text. For example, safeplace
        /// "Porch" with a 42-character note records "Porch" and "42".
        /// </summary>
        public TealiumEventType AddInstructionsEvent(string safeplace, int instructionsLength) => Event(new() { { "safeplace", safeplace }, { "instructions_length", instructionsLength.ToString() } });

        /// <summary>
        /// The reason code goes into the data unchanged, so a null code stays null under
        /// reason_code.
        /// </summary>
        public TealiumEventType SelectAReasonEvent(string reasonCode) => Event(new() { { "reason_code", reasonCode } });

        /// <summary>
        /// SelectASafeplaceEvent and ChooseASafeplaceEvent send the same safeplace key but record
        /// different event names, "SelectASafeplace" and "ChooseASafeplace".
        /// ChooseYourSafeplaceEvent above sends no data at all.
        /// </summary>
        public TealiumEventType SelectASafeplaceEvent(string safeplace) => Event(new() { { "safeplace", safeplace } });

        public TealiumEventType ChooseASafeplaceEvent(string safeplace) => Event(new() { { "safeplace", safeplace } });

        /// <summary>
        /// Records the given status under "status" with the event name "Status".
        /// </summary>
        public TealiumEventType StatusEvent(string status) => Event(new() { { "status", status } });

        /// <summary>The applied filter: its location type and the times chosen.</summary>
        public TealiumEventType FiltersEvent(Library.SelveTor.Portable.Models.ServicesNearYou.ServicesNearYouFilterModel filter) => Event(new() { { "filters", Library.SelveTor.Portable.Utils.JsonHelper.Serialize(filter) } });

        /// <summary>
        /// These are parameterless methods rather than properties, but they build events the same
        /// way. FullItemsLoadedEvent records "FullItemsLoaded" with no data and returns a new
        /// object on each call.
        /// </summary>
        public TealiumEventType FullItemsLoadedEvent() => Event();

        public TealiumEventType LoadMoreTrackedItemsEvent() => Event();

        /// <summary>
        /// Records "RefreshRecentlyTrackedItems" on whichever view it is called on; like every
        /// instance member here, it isn't restricted to one view.
        /// </summary>
        public TealiumEventType RefreshRecentlyTrackedItemsEvent() => Event();
    }
}
