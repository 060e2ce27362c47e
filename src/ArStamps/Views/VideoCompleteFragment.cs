/*
 * Shows a bottom sheet after an AR stamp video ends, in one of three forms chosen by the shared
 * ArImageViewModel's VideoCompletePopupVersion: logged in, anonymous with views left, or anonymous
 * with the daily limit reached. OnCreateView inflates one of two layouts, wires the close button
 * and calls SetView, which runs the matching Set...Mode method and leaves one section visible.
 * Each mode records a Tealium view and hooks its buttons to handlers that log an event, then
 * either dismiss the sheet or start another activity and finish the host. OnViewCreated expands
 * the sheet, and OnResume and OnConfigurationChanged size its window through Rotate.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Lifecycle;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Internal;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.ArImages.ViewModels;
using SelveTor.Droid.ArImages.Views;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyLogin;
using SelveTor.Droid.Registration.Views;

namespace SelveTor.Droid.ArStamps.Views
{
    public class VideoCompleteFragment : BottomSheetDialogFragment
    {
        /// <summary>
        /// Assigned in OnViewCreated, and only when the dialog is a BottomSheetDialog.
        /// </summary>
        private BottomSheetBehavior behavior;
        /// <summary>
        /// Comes from a provider scoped to the activity, so it is the same instance the host
        /// activity and its other fragments get.
        /// </summary>
        private ArImageViewModel viewModel;

        /// <summary>
        /// SetView makes exactly one of these three sections visible for each known popup version.
        /// </summary>
        private LinearLayout ll_logged_in;
        private LinearLayout ll_anon;
        private LinearLayout ll_anon_complete;
        /// <summary>
        /// Kept as a field so Rotate can change the title size after the view is built.
        /// </summary>
        private TextviewPrimary title;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The as cast yields null instead of throwing if the provider returns another type.
            viewModel = new ViewModelProvider(RequireActivity()).Get(Java.Lang.Class.FromType(typeof(ArImageViewModel))) as ArImageViewModel;
            if (viewModel == null)
                Dismiss();

            View view;
            // Only LoggedIn gets the logged-in layout. Anon and AnonComplete share the anon
            // layout, and a null view model also lands here because null never equals LoggedIn.
            if (viewModel?.VideoCompletePopupVersion == VideoCompletePopupVersion.LoggedIn)
            {
                view = inflater.Inflate(Resource.Layout.stamps_video_complete_logged_in, container, false);
            }
            else
            {
                view = inflater.Inflate(Resource.Layout.stamps_video_complete_anon, container, false);
            }
           
            var closeBtn = view.FindViewById<ButtonNoBackground>(Resource.Id.closeSessionButton);
            closeBtn.Text = StringResource.close;
            FontHelper.SetStyle(view.Context, closeBtn, StringResource.close, FontSizeType.FontSize18, FontFaceType.Regular, ColorHelper.RedHexD40918);
            closeBtn.ContentDescription = AccessibilityResource.close;
            // Logs a close event that matches the current version and then dismisses in every
            // case, including a null view model.
            closeBtn.Click += (c, e) =>
            {
                if (viewModel?.VideoCompletePopupVersion is not null and var completePopupversion)
                {
                    switch (viewModel.VideoCompletePopupVersion)
                    {
                        case VideoCompletePopupVersion.LoggedIn:
                            TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.ArSpecialStampsVideoComplete.CloseEvent,null);
                            break;
                        case VideoCompletePopupVersion.Anon:
                            TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.AnonArSpecialStampsViewsRemaining.CloseEvent, null);
                            break;
                        case VideoCompletePopupVersion.AnonComplete:
                            TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.AnonArSpecialStampsViewsReached.CloseEvent,null);
                            break;
                    }
                }
                Dismiss();
            };

            // Size 24 matches the size Rotate sets for portrait and narrow screens.
            title = view.FindViewById<TextviewPrimary>(Resource.Id.title);
            FontHelper.SetStyle(view.Context, title, StringResource.thanks_for_trying_, FontSizeType.FontSize24, FontFaceType.Semibold, ColorHelper.BlackHex2A2A2D);
            ll_logged_in = view.FindViewById<LinearLayout>(Resource.Id.ll_logged_in);
            ll_anon = view.FindViewById<LinearLayout>(Resource.Id.ll_anon);
            ll_anon_complete = view.FindViewById<LinearLayout>(Resource.Id.ll_anon_complete);

            // Must run after the three section fields are set, because SetView changes their
            // visibility and SetAnonCompleteMode searches inside ll_anon_complete.
            SetView(view);

            return view;
        }

        private void SetView(View view)
        {
            // A value outside these three cases leaves every section at its layout default and
            // wires no mode buttons.
            switch (viewModel.VideoCompletePopupVersion)
            {
                case VideoCompletePopupVersion.LoggedIn:
                    SetLoggedInMode(view);
                    ll_logged_in.Visibility = ViewStates.Visible;
                    ll_anon.Visibility = ViewStates.Gone;
                    ll_anon_complete.Visibility = ViewStates.Gone;
                    break;
                case VideoCompletePopupVersion.Anon:
                    SetAnonMode(view);
                    ll_logged_in.Visibility = ViewStates.Gone;
                    ll_anon.Visibility = ViewStates.Visible;
                    ll_anon_complete.Visibility = ViewStates.Gone;
                    break;
                case VideoCompletePopupVersion.AnonComplete:
                    SetAnonCompleteMode(view);
                    ll_logged_in.Visibility = ViewStates.Gone;
                    ll_anon.Visibility = ViewStates.Gone;
                    ll_anon_complete.Visibility = ViewStates.Visible;
                    break;
            }
        }

        /// <summary>
        /// In logged-in mode, the primary button only dismisses the sheet. The secondary button
        /// opens the shop through GoToShop.
        /// </summary>
        private void SetLoggedInMode(View view)
        {
            TealiumHelper.TrackView(Activity?.Application, TealiumViewType.ArSpecialStampsVideoComplete);
            
            var browseBtn = view.FindViewById<ButtonPrimary>(Resource.Id.browseBtn);
            browseBtn.Text = StringResource.try_another_stamp;
            browseBtn.Click += delegate (object c, System.EventArgs e) {
                TealiumHelper.TrackEvent(Activity.Application, TealiumViewType.ArSpecialStampsVideoComplete.TryAnotherStampEvent);
                Dismiss();
            };

            var shopBtn = view.FindViewById<ButtonSecondary>(Resource.Id.shopBtn);
            shopBtn.Text = StringResource.browse_stamps_;
            shopBtn.Click += GoToShop;
        }

        /// <summary>
        /// In anon mode, the primary button dismisses, the secondary button logs in, and the
        /// register link leads to signup.
        /// </summary>
        private void SetAnonMode(View view)
        {
            TealiumHelper.TrackView(Activity?.Application, TealiumViewType.AnonArSpecialStampsViewsRemaining);

            var closeBtn = view.FindViewById<ButtonPrimary>(Resource.Id.closeBtn);
            closeBtn.Text = StringResource.try_another_stamp;
            closeBtn.Click += delegate (object c, System.EventArgs e) {
                TealiumHelper.TrackEvent(Activity.Application, TealiumViewType.AnonArSpecialStampsViewsRemaining.GuestTryAnotherStampEvent);
                Dismiss();
            };

            var loginBtn = view.FindViewById<ButtonSecondary>(Resource.Id.loginBtn);
            loginBtn.Text = StringResource.log_in;
            loginBtn.Click += Login;

            var signup = view.FindViewById<TextviewPrimary>(Resource.Id.signupRtb);
            // Signup is passed here as a callback with no parameters. That is why it exists next
            // to SignupEvent, which has the same body but the signature of a click handler.
            signup.SetTextLink(StringResource.register, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, Signup);
        }

        private void SetAnonCompleteMode(View view)
        {
            TealiumHelper.TrackView(Activity?.Application, TealiumViewType.AnonArSpecialStampsViewsReached);

            var text1 = view.FindViewById<TextviewPrimary>(Resource.Id.text1);
            text1.Text = StringResource.daily_view_count_;

            // Scoping the lookup to ll_anon_complete gets the login button inside that section. A
            // lookup on the whole view returns the first view with this id anywhere in the tree.
            var loginBtn = ll_anon_complete.FindViewById<ButtonPrimary>(Resource.Id.loginBtn);
            loginBtn.Text = StringResource.log_in;
            loginBtn.Click += Login;

            var signupBtn = view.FindViewById<ButtonSecondary>(Resource.Id.signupBtn);
            signupBtn.Text = StringResource.register;
            signupBtn.Click += SignupEvent;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The pattern check guards the cast before Behavior is read.
            if (Dialog is BottomSheetDialog)	// set behaviour
            {
                behavior = (Dialog as BottomSheetDialog).Behavior;
                // Opens the sheet fully expanded rather than at its peek height.
                behavior.State = BottomSheetBehavior.StateExpanded;
            }
        }

        /// <summary>
        /// AnonComplete logs the views-reached login event. Every other value, Anon or null
        /// included, logs the views-remaining event.
        /// </summary>
        private void Login(object sender, EventArgs e)
        {
            if(viewModel?.VideoCompletePopupVersion == VideoCompletePopupVersion.AnonComplete)
            {
                TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.AnonArSpecialStampsViewsReached.GuestLogin);
            }
            else
            {
                TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.AnonArSpecialStampsViewsRemaining.GuestLogin);
            }
            // The static flag on ArImageActivity is set only for Anon, before the login screen
            // starts.
            if (viewModel?.VideoCompletePopupVersion == VideoCompletePopupVersion.Anon)
            {
                ArImageActivity.BackClickToArImageActivity = true;
            }
            // Starts login and then finishes the host activity, which also takes this sheet away.
            TransitionHelper.StartActivity<LoginActivity>(Activity, FooterViewType.None, TransitionAnimationType.None);
            Activity?.Finish();
        }

        /// <summary>
        /// Picks the tracking event the same way as Login, but sets no flag before opening email
        /// registration.
        /// </summary>
        private void Signup()
        {
            if (viewModel?.VideoCompletePopupVersion == VideoCompletePopupVersion.AnonComplete)
            { 
                TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.AnonArSpecialStampsViewsReached.GuestRegistration);
            }
            else
            {
                TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.AnonArSpecialStampsViewsRemaining.GuestRegistration);
            }
            TransitionHelper.StartActivity<RegistrationEmailAddressActivity>(Activity, FooterViewType.None, TransitionAnimationType.None);
            Activity.Finish();
        }

        /// <summary>
        /// Click-handler twin of Signup, wired to the register button in the limit-reached section.
        /// </summary>
        private void SignupEvent(object sender, EventArgs e)
        {
            if (viewModel?.VideoCompletePopupVersion == VideoCompletePopupVersion.AnonComplete)
            {
                TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.AnonArSpecialStampsViewsReached.GuestRegistration);
            }
            else
            {
                TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.AnonArSpecialStampsViewsRemaining.GuestRegistration);
            }
            TransitionHelper.StartActivity<RegistrationEmailAddressActivity>(Activity, FooterViewType.None, TransitionAnimationType.None);
            Activity.Finish();
        }

        /// <summary>
        /// Unlike the other transitions, this one passes the Stamps footer type to the shop screen.
        /// </summary>
        private void GoToShop(object sender, EventArgs e)
        {
            TealiumHelper.TrackEvent(Activity.Application, TealiumViewType.ArSpecialStampsVideoComplete.BrowseTransformersStampsAndCollectiblesEvent);
            TransitionHelper.StartActivity<StampsShopWebViewActivity>(Activity, FooterViewType.Stamps, TransitionAnimationType.None);
            Activity.Finish();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, so the first showing already gets its size and gravity for the
            // current orientation.
            Rotate();
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            // Re-applies the window layout when the configuration changes, for example on
            // rotation.
            Rotate();
        }

        /// <summary>
        /// Example: in landscape with ScreenWidthDp 800, the window becomes 400dp wide and full
        /// height, gravity Left, X offset 100 px, title size 22. In portrait, or in landscape at
        /// 450dp wide or less (450 itself included), it fills the screen, centred horizontally, X
        /// 0, title 24.
        /// </summary>
        private void Rotate()
        {
            var orientation = Activity.Resources.Configuration.Orientation;
            var screenWidthDp = Activity.Resources.Configuration.ScreenWidthDp;

            if (orientation == Android.Content.Res.Orientation.Landscape
                && screenWidthDp > 450)
            {
                // ViewUtils converts 400dp to pixels for this device, because SetLayout takes
                // pixels.
                Dialog.Window.SetLayout((int)ViewUtils.DpToPx(Activity, 400), ViewGroup.LayoutParams.MatchParent);
                Dialog.Window.SetGravity(GravityFlags.Left);
                var attributes = Dialog.Window.Attributes;
                // With Left gravity, X is a pixel offset from the left edge. The else branch
                // resets it to 0 so no offset is left over after rotating back.
                attributes.X = 100;
                // The attributes are read, changed and assigned back, because the window applies
                // the new values only on that assignment.
                Dialog.Window.Attributes = attributes;
                // The unit is Px, so the GetFontSize value is used as a pixel size.
                title.SetTextSize(Android.Util.ComplexUnitType.Px, FontHelper.GetFontSize(Activity, FontSizeType.FontSize22));
            }
            else
            {
                Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                Dialog.Window.SetGravity(GravityFlags.CenterHorizontal);
                var attributes = Dialog.Window.Attributes;
                attributes.X = 0;
                Dialog.Window.Attributes = attributes;
                title.SetTextSize(Android.Util.ComplexUnitType.Px, FontHelper.GetFontSize(Activity, FontSizeType.FontSize24));
            }
        }
    }
}
