/*
 * Shows the redelivery menu: two tappable cards, one opening the first booking question screen and
 * one opening the redelivery history, plus a toolbar tooltip and a "show me how it works" link.
 * During creation it may first start the how-it-works preview when the onboarding helper says so.
 * It then builds the card list, hands it to a vertical RecyclerView adapter, and wires the link to
 * the same preview launcher.
 */
using Android.App;
using Android.OS;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using System;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.JourneyMyHistory;
using SelveTor.Droid.JourneyRedelivery.Inflight;
using SelveTor.Droid.RecycleView.Adapter;
using SelveTor.Droid.Base;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.General;
using SelveTor.Droid.Activities;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.JourneyRedelivery
{
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class RedeliveryActivity : ConsentManagerActivity
    {
        /// <summary>
        /// Kept as a field because ShowTooltip later reads the toolbar's right view from it.
        /// </summary>
        CustomToolbar tb;

        List<GeneralMenuCard> cards;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.Redelivery;

        protected override InformationMessagePageIds PageId => InformationMessagePageIds.REDELIVERY;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_redelivery);

            // ShowTooltip is passed as the toolbar's callback, and the toolbar is stored in tb so
            // that callback can reach it later.
            tb = new CustomToolbar(this, StringResource.book_a_redelivery, null, ShowTooltip);
            
            footer = new Footer(this, thisViewType);

            // This check runs before the menu is built, so the preview activity is started while
            // this one is still being created; this activity finishes setting up underneath it.
            if (OnboardingHelper.ShouldShowMeHowItWorks(this, ShowMeHowItWorksType.Redelivery))
            {
                ShowHowItWorks();
            }

            // Setup views
            cards = new List<GeneralMenuCard>
            {
                new GeneralMenuCard{
                    Title = StringResource.book_a_redelivery,
                    Description = StringResource.received_a_something_,
                    Action = () => TransitionHelper.StartActivity<RedeliveryQuestion1Activity>(this, thisViewType),
                    Color = ColorHelper.TintBlueHex72C1E1,
                    CardViewImage = Resource.Drawable.something_for_you_26x3x,
                    IsVisible = true
                },
                new GeneralMenuCard{
                    Title = StringResource.redelivery_history,
                    Description = StringResource.view_your_previously_,
                    Action = () => TransitionHelper.StartActivity<RedeliveryHistoryActivity>(this, thisViewType),
                    Color = ColorHelper.TintGreenHexB2DCB2,
                    CardViewImage = Resource.Drawable.redelivery_history_26x3x,
                    IsVisible = true
                },
            };

            RecyclerView recyclerViewGeneralMenu = FindViewById<RecyclerView>(Resource.Id.recyclerview_redelivery);
            recyclerViewGeneralMenu.NestedScrollingEnabled = true;

            GeneralMenuActivityCardViewAdapter adapter = new GeneralMenuActivityCardViewAdapter(cards);
            recyclerViewGeneralMenu.SetLayoutManager(new LinearLayoutManager(this));
            recyclerViewGeneralMenu.SetAdapter(adapter);

            TextviewPrimary tv_show_me_how_it_works = FindViewById<TextviewPrimary>(Resource.Id.tv_show_me_how_it_works);
            // Tapping the link calls the same ShowHowItWorks used for onboarding, so both paths
            // open the preview screen.
            tv_show_me_how_it_works.SetTextLink(StringResource.show_me_how_it_works, ColorHelper.RedHexD40918,
                    ColorHelper.WarmRedHexB70D12, ShowHowItWorks);
        }

        /// <summary>
        /// Shows the tooltip dialog first, then records the toolbar's right view in the inherited
        /// AccView field.
        /// </summary>
        void ShowTooltip()
        {
            new RedeliveryTooltipDialogActivity(this).Show();
            AccView = tb.GetRightView();
        }

        void ShowHowItWorks() => TransitionHelper.StartActivity<RedeliveryPreviewActivity>(this, thisViewType);
    }
}
