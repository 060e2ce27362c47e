/*
 * Hosts the address-search child fragment inside a full-height bottom sheet that cannot be
 * dragged, and connects the fragment's callbacks to analytics, scrolling and dismissal. The
 * AddressSearchAccountViewModel is taken from the hosting activity's scope, and the close handler
 * reads it to compare the current address with the edited one before it dismisses. The save
 * callback records whether the flat and property details were in error, and the close handler
 * reads that flag to choose between error analytics and normal analytics. The analytics view type
 * depends on the delivery-preferences setting and on the forced-update flag given at construction.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Google.Android.Material.BottomSheet;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyMyAccount.ViewModels;
using SelveTor.Droid.Registration.Views;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Tealium.ViewTypes;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.LorviTra;
using Library.SelveTor.Shared.Tealium;
using System;
using Portable = Library.SelveTor.Portable;

namespace SelveTor.Droid.JourneyMyAccount
{
    public class EditAddressBottomSheetDialog : BottomSheetDialogFragment
    {
        private AddressSearchAccountViewModel viewModel;
        private BottomSheetBehavior behavior;
        private bool hasFlatAndProperyErrors;
        private readonly bool _forceSelectNewAddress = false;

        private NestedScrollView scrollview;

        /// <summary>
        /// Setting on and forced gives the forced-update type; setting on and not forced gives the
        /// manual-update type; setting off gives EditAddress whatever the flag.
        /// </summary>
        private ITealiumViewTypeEditAddress TealiumViewTypeEditAddress => LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption && _forceSelectNewAddress ? TealiumViewType.DeliveryPreferencesAddressForcedUpdate : (LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption ? TealiumViewType.DeliveryPreferencesAddressManualUpdate : TealiumViewType.EditAddress);

        /// <summary>
        /// The framework recreates fragments through a public no-argument constructor, and in that
        /// case the field initializer leaves the forced flag false.
        /// </summary>
        public EditAddressBottomSheetDialog() { }

        public EditAddressBottomSheetDialog(bool forceSelectNewAddress = false) => _forceSelectNewAddress = forceSelectNewAddress;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                // The view model is scoped to the hosting activity, so it outlives this dialog and
                // is shared with anything else that requests it from that activity. Exceptions
                // here are reported to Sentry and not rethrown.
                viewModel = new ViewModelProvider(RequireActivity()).Get(Java.Lang.Class.FromType(typeof(AddressSearchAccountViewModel))) as AddressSearchAccountViewModel;

                // With AdjustPan the window pans to keep a focused input visible instead of
                // resizing.
                Activity.Window.SetSoftInputMode(SoftInput.AdjustPan);
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(OnCreate));
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflation uses a cloned inflater with the dark dialog style. attachToRoot is false
            // because the fragment framework attaches the returned view itself.
            Context contextThemeWrapper = new ContextThemeWrapper(Activity, Resource.Style.DialogDarkFragmentStyle);
            View view = inflater.CloneInContext(contextThemeWrapper).Inflate(Resource.Layout.splitscreen_dialog_fragment, container, attachToRoot: false);

            LinearLayout fullScreenDialog = view.FindViewById<LinearLayout>(Resource.Id.fullScreenDialog);
            // The container's height is forced to the device height so the sheet fills the screen.
            LinearLayout.LayoutParams fullScreenDialogParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, DeviceHelper.GetHeight(Activity));
            fullScreenDialog.LayoutParameters = fullScreenDialogParams;

            scrollview = view.FindViewById<NestedScrollView>(Resource.Id.addressSearchScrollview);

            ButtonNoBackground buttonClose = view.FindViewById<ButtonNoBackground>(Resource.Id.splitScreenDismiss);
            buttonClose.Text = StringResource.close;
            FontHelper.SetStyle(view.Context, buttonClose, StringResource.close, Portable.Enums.FontSizeType.s_18_sp, Portable.Enums.FontFaceType.Regular, color: ColorHelper.RedHexD40918);
            buttonClose.ContentDescription = AccessibilityResource.close;
            buttonClose.Click += BtnCloseClick;

            TextviewPrimary textViewHeader = view.FindViewById<TextviewPrimary>(Resource.Id.splitScreenHeader);
            FontHelper.SetStyle(view.Context, textViewHeader, StringResource.address, Portable.Enums.FontSizeType.s_34_sp, Portable.Enums.FontFaceType.Bold, color: ColorHelper.BlackHex000000);

            TextviewPrimary textViewSubheader = view.FindViewById<TextviewPrimary>(Resource.Id.splitScreenSubHeader);
            FontHelper.SetStyle(view.Context, textViewSubheader, StringResource.this_corresponds_with_, Portable.Enums.FontSizeType.s_16_sp, Portable.Enums.FontFaceType.Regular, color: ColorHelper.BlackHex2A2A2D);

            // The child is created with the same forced flag. Replacing it through the
            // ChildFragmentManager ties its lifecycle to this dialog, and the tag lets it be found
            // again. Commit only schedules the transaction, so the callbacks below are set on the
            // instance before it attaches.
            AddressSearchFragment<AddressSearchAccountViewModel> fragment = new AddressSearchFragment<AddressSearchAccountViewModel>(_forceSelectNewAddress);
            FragmentTransaction transaction = ChildFragmentManager.BeginTransaction();
            transaction?.Replace(Resource.Id.fragment_address_search, fragment, "fragment_address_search");
            transaction?.Commit();

            fragment.SetInvalidFlatAndPropertyDetailsCallback(() =>
            {
                // Analytics - Update Address Error - Incomplete Address - Error: Enter at least one of Flat/Property Details or Company Name
                if (Android.App.Application.Context is App myApp)
                {
                    TealiumHelper.TrackView(myApp, TealiumViewType.UpdateAddressError);
                    TealiumHelper.TrackError(myApp, TealiumViewType.UpdateAddressError.ErrorEnterAtleastOne);
                }
            });

            // hasError is stored so that a later close press can report the error-confirmation
            // close event instead of the normal one.
            fragment.SetSaveAddressCallback((hasError) =>
            {
                hasFlatAndProperyErrors = hasError;
                if (Android.App.Application.Context is App myApp)
                {
                    if (hasFlatAndProperyErrors)
                    {
                        // Analytics - Update Address Error - Confirmation - Edits and more button pressed
                        TealiumHelper.TrackView(myApp, TealiumViewType.UpdateAddressError);
                        TealiumHelper.TrackEvent(myApp, TealiumViewType.UpdateAddressError.ConfirmationEvent);
                    }
                    else
                    {
                        // Analytics - Edit Address - Save
                        TealiumHelper.TrackEvent(myApp, TealiumViewTypeEditAddress.SaveEvent);
                    }
                }
            });

            // Lets the child fragment close the whole sheet, for example after a save.
            fragment.SetCloseEditAddressDialogCallBack(() =>
            {
                Dismiss();
            });

            fragment.SetAddressSearchHasFocusCallback(() =>
            {
                if (Android.App.Application.Context is App myApp) TealiumHelper.TrackEvent(myApp, TealiumViewTypeEditAddress.AddressSearchEvent);
            });

            fragment.SetScrollToTopCallback(() =>
            {
                // The scroll view is null-conditional because the callback can fire whenever the
                // child chooses.
                scrollview?.SmoothScrollTo(0, 0);
            });

            // The page view is tracked every time the view is created, using the same type
            // selection as the save and close events.
            if (Android.App.Application.Context is App myApp_) TealiumHelper.TrackView(myApp_, (TealiumViewType)TealiumViewTypeEditAddress);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Fully expanded and not draggable, so the sheet cannot be swiped down; it closes
            // through Dismiss calls.
            if (Dialog is BottomSheetDialog bottomSheet)
            {
                behavior = (Dialog as BottomSheetDialog).Behavior;
                behavior.State = BottomSheetBehavior.StateExpanded;
                behavior.Draggable = false;
            }
        }

        /// <summary>
        /// Analytics are sent first, then unsaved edits are checked. If the user typed a new
        /// address and did not save, the hash keys differ, so a prompt appears: Leave dismisses the
        /// sheet and Continue editing does nothing, which keeps it open. Equal keys dismiss at
        /// once.
        /// </summary>
        private void BtnCloseClick(object sender, EventArgs e)
        {
            if (Android.App.Application.Context is App myApp)
            {
                if (hasFlatAndProperyErrors)
                {
                    // Analytics - Update Address Error - Confirmation - Close profile update screen
                    TealiumHelper.TrackView(myApp, TealiumViewType.UpdateAddressError);
                    TealiumHelper.TrackEvent(myApp, TealiumViewType.UpdateAddressError.CloseEvent);
                }
                else
                {
                    // Analytics - Update Address - Close edit address dialog
                    TealiumHelper.TrackEvent(myApp, TealiumViewTypeEditAddress.CloseEvent);
                }
            }

            // If user has edited and not saved then show warning prompt
            if (viewModel.Content.CurrentAddress.HashKey() != viewModel.Content.NewAddress.HashKey())
            {
                TooltipDialog detailsUpdatedDialog = new TooltipDialog(Activity, StringResource.leave_without_saving, StringResource.if_you_leave_your_);
                detailsUpdatedDialog.AddPositiveButton(Activity, StringResource.leave, () =>
                {
                    Dismiss();
                });
                detailsUpdatedDialog.AddNegativeButton(Activity, StringResource.continue_editing, () =>
                {
                });
                detailsUpdatedDialog.Show();
            }
            else
            {
                Dismiss();
            }
        }
    }
}
