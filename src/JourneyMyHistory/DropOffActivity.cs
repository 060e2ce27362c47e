/*
 * Builds a static drop-off information screen: a toolbar whose back button runs OnBackClicked, the
 * footer, an information text, and a button that opens the services-near-you screen.
 */
using Android.App;
using Android.OS;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyServicesNearYou;

namespace SelveTor.Droid.JourneyMyHistory
{
    /// <summary>
    /// Where a labelled item can be handed in, with the way to the map of the nearest places.
    /// Callers name the item's service under ShippingServiceIdentifier.
    /// </summary>
    [Activity]
    public class DropOffActivity : BaseActivity
    {
        public const string ShippingServiceIdentifier = "shipping_service_identifier";

        /// <summary>
        /// Analytics records this screen under the purchase history view, not under a view of its
        /// own.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.PurchaseHistory;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_drop_off);

            new CustomToolbar(this, StringResource.find_your_nearest_drop_off, onBackClick: OnBackClicked);
            // The footer goes into the base class's field and is built for this screen's view
            // type.
            footer = new Footer(this, thisViewType);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_drop_off_info), StringResource.you_can_drop_off_your_item_, FontSizeType.Font16, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            var findButton = FindViewById<ButtonPrimary>(Resource.Id.button_find_nearest_drop_off);
            findButton.Text = StringResource.find_nearest_drop_off;
            // The nearby-services screen is started with the Find footer view type, not this
            // screen's own.
            findButton.Click += (s, e) => TransitionHelper.StartActivity<ServicesNearYouActivity>(this, FooterViewType.Find);
        }
    }
}
