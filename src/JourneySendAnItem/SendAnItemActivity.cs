/*
 * Shows the send-an-item menu: three cards that each open their own screen, a toolbar basket
 * action, and a link to the how-it-works preview carousel. OnCreate builds everything once, and it
 * opens the preview straight away when the onboarding helper says it should be shown. When the
 * hosted config marks a competition active, the help link is hidden and a tappable image opens a
 * competition dialog. That dialog's submit button reads pipe-separated links from the same config
 * and tries the Facebook app before opening the browser. OnResume rebuilds the footer every time
 * the screen returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.AppUpdate;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneySendAnItem
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = Android.Views.SoftInput.StateHidden | Android.Views.SoftInput.AdjustPan)]
    public class SendAnItemActivity : Activities.ConsentManagerActivity
    {
        /// <summary>
        /// Created in OnCreate with one of two argument sets, chosen by whether the launching
        /// intent carried KeyFromFooter.
        /// </summary>
        private CustomToolbar toolbar;
        private List<GeneralMenuCard> cards;
        /// <summary>
        /// Assigned only when a competition is active and stays null otherwise; OnDestroy relies on
        /// that null to skip detaching the click handler.
        /// </summary>
        private ImageView iv_send_item_image;
        /// <summary>
        /// Intent extra key checked in OnCreate; its presence selects the first, longer toolbar
        /// constructor call, after which the key is cleared from the Intent.
        /// </summary>
        public const string KeyFromFooter = "track_from_footer";

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.SendAnItem;

        protected override InformationMessagePageIds PageId => InformationMessagePageIds.BuyAPostagePage;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_send_an_item);         
            if (IntentHelper.ContainsKey(Intent, KeyFromFooter))
            {
                toolbar = new CustomToolbar(this, StringResource.send_an_item, null, MyBasket, false, null, true, false, false, false, false);
                IntentHelper.ClearKey(Intent, KeyFromFooter);
            }
            else
            {
                toolbar = new CustomToolbar(this, StringResource.send_an_item, null, MyBasket, false, null, false, false, false);
            }

            // This is a temporary hack since the basket icon isn't showing via Footer.cs
            toolbar.iv_right.SetImageResource(Resource.Drawable.icn_basket);
            AccView = toolbar?.GetLeftView();            

            // LinkPreviewClick is called directly here, so it also logs the show-me-how-it-works
            // tracking event, the same event a tap on the link logs.
            if (OnboardingHelper.ShouldShowMeHowItWorks(this, ShowMeHowItWorksType.SendAnItemJourney))
            {
                LinkPreviewClick();
            }

            // Card order here is display order: the adapter receives this list as it is, and a
            // LinearLayoutManager stacks it vertically.
            cards = new List<GeneralMenuCard>()
            {
                new GeneralMenuCard()
                {
                    Title = StringResource.send_an_item,
                    Description = StringResource.buy_a_postage_,
                    Action = () =>
                    {
                        TealiumHelper.TrackEvent(Application, TealiumViewType.SendAnItem.SendEvent);

                        // Same target and extras as MyBasket, except that go_to_my_basket_url is
                        // not set. The cards pass FooterViewType.News, whereas MyBasket passes
                        // thisViewType.
                        Intent intent = new Intent(this, typeof(SendItemHybridActivity));
                        intent.PutExtra("tv_title", StringResource.send_an_item);
                        intent.PutExtra("set_basket_icon", true);
                        TransitionHelper.StartActivity(this, intent, FooterViewType.News);
                    },
                    Color = ColorHelper.TintPinkHexF9CFD6,
                    CardViewImage = GetHolidayImage(),
                    IsVisible = true
                },
                new GeneralMenuCard()
                {
                    Title = StringResource.arrange_a_collection,
                    Description = StringResource.already_got_your_,
                    Action = () =>
                    {
                        TealiumHelper.TrackEvent(Application, TealiumViewType.ConsumerCollectionsLandingPage.BasketEvent);

                        // Passes go_to_my_basket_url as false explicitly, unlike the first card,
                        // which leaves it out.
                        Intent intent = new Intent(this, typeof(ConsumerCollectionsHybridActivity));
                        intent.PutExtra("tv_title", StringResource.arrange_collection);
                        intent.PutExtra("go_to_my_basket_url", false);
                        intent.PutExtra("set_basket_icon", true);
                        TransitionHelper.StartActivity(this, intent, FooterViewType.News);
                    },
                    Color = ColorHelper.TintBlueHex72C1E1,
                    CardViewImage = Resource.Drawable.icn_arrangecollection,
                    IsVisible = true
                },
                new GeneralMenuCard()
                {
                    Title = StringResource.return_an_item,
                    Description = StringResource.find_your_retailer_and_,
                    Action = () =>
                    {
                        TransitionHelper.StartActivity<ReturnAnItemActivity>(this, FooterViewType.News);
                    },
                    Color = ColorHelper.TintGreenHexB2DCB2,
                    CardViewImage = Resource.Drawable.icn_returnanitem,
                    IsVisible = true
                }
            };

            RecyclerView recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            // *For some reason the recyclerview is not scrolling, the below line fixes it
            recyclerView.NestedScrollingEnabled = true;

            GeneralMenuActivityCardViewAdapter adapter = new GeneralMenuActivityCardViewAdapter(cards);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            recyclerView.SetAdapter(adapter);

            // Help Text                    
            var shareLocationHelpTextView = FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.tv_footer_preview);

            // Cannot use HelperUi.FontHelper.SetStyle becuase the textviewprimary uses different priority      
            shareLocationHelpTextView.SetTextLink(StringResource.show_me_how_it_works,
                ColorHelper.RedHexD40918,
                ColorHelper.WarmRedHexB70D12,
                LinkPreviewClick);

            // Appends the accessibility link suffix so screen readers announce the text as a link.
            shareLocationHelpTextView.ContentDescription = StringResource.show_me_how_it_works + AccessibilityResource.link;

            bool competitionIsActive = RmHostedAppConfigManager.Instance.IsCompetitionActive;

            // Competition mode hides the help link with Invisible rather than Gone, so it keeps
            // its space in the layout, and it reveals the image that opens the competition dialog.
            if (competitionIsActive)
            {
                shareLocationHelpTextView.Visibility = Android.Views.ViewStates.Invisible;
                iv_send_item_image = FindViewById<ImageView>(Resource.Id.iv_send_item_image);
                iv_send_item_image.SetImageResource(Resource.Drawable.Shrink_Rudolph);
                iv_send_item_image.Visibility = Android.Views.ViewStates.Visible;
                // Subscribed once per OnCreate; the matching unsubscribe is in OnDestroy.
                iv_send_item_image.Click += SendItemRudolphClick;
            }
           
            RenderOverlayImages();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (iv_send_item_image != null)
            {
                iv_send_item_image.Click -= SendItemRudolphClick;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Unsubscribes the previous footer's click events before replacing it, so handlers
            // from an earlier resume do not stay attached alongside the new footer's.
            if (footer != null)
            {
                footer.UnSubscribeClickEvents();
            }

            footer = new Footer(this, FooterViewType.News);
        }

        /// <summary>
        /// Toolbar basket action: opens the same hybrid send screen as the first card, but with
        /// go_to_my_basket_url true and thisViewType for the footer instead of News.
        /// </summary>
        private void MyBasket()
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.SendAnItem.BasketEvent);

            Intent intent = new Intent(this, typeof(SendItemHybridActivity));
            intent.PutExtra("tv_title", StringResource.send_an_item);
            intent.PutExtra("go_to_my_basket_url", true);
            intent.PutExtra("set_basket_icon", true);
            TransitionHelper.StartActivity(this, intent, thisViewType);
        }

        /// <summary>
        /// Shared by the help text link and the onboarding check in OnCreate; each call logs the
        /// tracking event and starts the preview carousel.
        /// </summary>
        private void LinkPreviewClick()
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.SendAnItem.ShowMeHowItWorksEvent);

            TransitionHelper.StartActivity(this, new Intent(this, typeof(SendAnItemPreviewActivity)), thisViewType);
        }

        /// <summary>
        /// Event-handler form of the first card's action, but it passes thisViewType instead of
        /// FooterViewType.News.
        /// </summary>
        private void HybridSendItemClick(object sender, EventArgs e)
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.SendAnItem.SendEvent);

            Intent intent = new Intent(this, typeof(SendItemHybridActivity));
            intent.PutExtra("tv_title", StringResource.send_an_item);
            intent.PutExtra("set_basket_icon", true);
            TransitionHelper.StartActivity(this, intent, thisViewType);
        }

        /// <summary>
        /// Picks the first card's artwork: the themed drawable when the hosted config has a theme
        /// active, otherwise the default send-item drawable.
        /// </summary>
        private int GetHolidayImage()
        {
            if (RmHostedAppConfigManager.Instance.IsThemeActive)
            {
                return Resource.Drawable.Autumn_send_item;

            }
            else
            {
                return Resource.Drawable.mic_bg_hkc15_0821_send_item;
            }
        }

        /// <summary>
        /// Builds the competition tooltip dialog, with a submit button that opens the configured
        /// link and a cancel button whose action is empty.
        /// </summary>
        private void SendItemRudolphClick(object sender, EventArgs e)
        {
            TooltipDialog tooltipDialog = new TooltipDialog(this,
                StringResource.congrats_you_found_rudolph,
                StringResource.now_tell_us_where_you_found_him_,
                null,
                null,
                true,
                false,
                null,
                null,
                false,
                new string[] { StringResource._250_pound_amazon_voucher },
                true,
                false);

            tooltipDialog.AddPositiveButton(this,
            StringResource.submit_answer,
            () =>
            {
                // CompetitionUrl is split on '|': the first entry is taken as the Facebook link
                // and the second as the Twitter link, so "a | b" gives "a" and "b" after Trim.
                // Each ?. step yields null if the config, the URL or the second entry is missing.
                string[] staticUrls = RmHostedAppConfigManager.Instance?.CompetitionUrl?.Split('|');
                string facebookUrl = staticUrls?.FirstOrDefault()?.Trim();
                string twitterUrl = staticUrls?.Skip(1)?.FirstOrDefault()?.Trim();

                // Nothing opens unless both entries are non-blank, and only facebookUrl is used
                // below; with a single entry, twitterUrl is null and submitting does nothing.
                if (!string.IsNullOrWhiteSpace(facebookUrl) && !string.IsNullOrWhiteSpace(twitterUrl))
                {
                    string uriString = $"fb://facewebmodal/f?href={facebookUrl}";

                    try
                    {
                        var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uriString));
                        // Restricting the intent to that package makes StartActivity throw
                        // ActivityNotFoundException when the app is not installed, and the first
                        // catch turns that into a browser open.
                        intent.SetPackage("com.facebook.katana");
                        intent.AddFlags(Android.Content.ActivityFlags.NewTask);                    
                        StartActivity(intent);
                    }
                    catch (Android.Content.ActivityNotFoundException)
                    {
                        // Facebook app is not installed, open in the default browser
                        LinkHelper.OpenUrl(this, facebookUrl);
                    }
                    catch (Exception exception)
                    {
                        // Catch-all: Open in default browser if something goes wrong
                        SentryAnalyticsHelper.TrackException(GetType(), exception);
                        // Unlike the not-installed case, other failures are reported to Sentry
                        // before the same browser open.
                        LinkHelper.OpenUrl(this, facebookUrl);
                    }
                }
            });

            tooltipDialog.AddNegativeButton(this,
            StringResource.cancel,
            () =>
            {                
            });

            tooltipDialog.Show();
        }
    }
}
