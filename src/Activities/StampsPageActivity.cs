/*
 * Builds the guest Stamps tab as a vertical list of four menu cards and hands them to
 * GeneralMenuActivityCardViewAdapter through a RecyclerView. Each card pairs a title, description,
 * tint and image with an Action that opens one stamps screen. The AR card is the only one whose
 * visibility is set, from whether the device supports AR. The guest footer is set up before the
 * list, using the screen's own view type.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.ArImages.Views;
using SelveTor.Droid.ArStamps.Views;
using SelveTor.Droid.Base;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyPennyBlack;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// The guests' stamps page (the Stamps tab of the guest footer): barcoded stamps, AR special
    /// stamps (on devices that support AR), the stamp checker and the shop.
    /// </summary>
    [Activity]
    public class StampsPageActivity : BaseActivity
    {
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_stamps_page);
            // No reference to the toolbar is kept; constructing it with the stamps title is the
            // only use.
            new CustomToolbar(this, StringResource.stamps);
            guestFooter = new GuestFooter(this, thisViewType);

            // The list order gives the card order, because the adapter receives this list as built
            // and LinearLayoutManager lays it out top to bottom.
            var cards = new List<GeneralMenuCard>
            {
                new GeneralMenuCard
                {
                    // Every card's Action opens its screen with FooterViewType.GuestStamps, the
                    // same footer value for all four.
                    Title = StringResource.scan_a_barcoded_stamp,
                    Description = StringResource.watch_or_add_a_video_message,
                    Action = () => TransitionHelper.StartActivity<PB0BarcodedStampActivity>(this, FooterViewType.GuestStamps),
                    Color = ColorHelper.TintDarkPinkHexD87889,
                    CardViewImage = Resource.Drawable.img_scanbarcode
                },
                new GeneralMenuCard
                {
                    Title = StringResource.ar_special_stamps,
                    Description = StringResource.bring_special_stamps_to_life_with_your_camera,
                    Action = () => TransitionHelper.StartActivity<ArImageActivity>(this, FooterViewType.GuestStamps),
                    Color = ColorHelper.TintBlueHex72C1E1,
                    CardViewImage = Resource.Drawable.icon_stamps,
                    IsVisible = ArHelper.IsArSupported()
                },
                new GeneralMenuCard
                {
                    Title = StringResource.counterfeit_stamp_scanner,
                    Description = StringResource.check_a_stamp_is_genuine,
                    Action = () => TransitionHelper.StartActivity<CounterfeitStampScannerActivity>(this, FooterViewType.GuestStamps),
                    Color = ColorHelper.TintGreenHexB2DCB2,
                    CardViewImage = Resource.Drawable.scanicon
                },
                new GeneralMenuCard
                {
                    Title = StringResource.browse_stamps_,
                    Description = StringResource.stamps_and_collectibles_from_our_shop,
                    Action = () => TransitionHelper.StartActivity<StampsShopWebViewActivity>(this, FooterViewType.GuestStamps),
                    Color = ColorHelper.TintDarkPinkHexD87889,
                    CardViewImage = Resource.Drawable.icon_stamps
                }
            };

            // The card list is built in full before the adapter is made, so the adapter gets all
            // four cards at once.
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerview_stamps);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            recyclerView.SetAdapter(new GeneralMenuActivityCardViewAdapter(cards));
        }
    }
}
