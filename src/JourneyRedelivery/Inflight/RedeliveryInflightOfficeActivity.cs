/*
 * Lets the user choose an office to collect from: the offices returned for the item are shown both
 * on a map fragment and in a list adapter, and the chosen office is posted as the option's
 * address. OnCreate adds the map fragment, wires up the list, prefills the email and starts the
 * offices request. Success sorts the reply by distance and feeds both views. Selection flows both
 * ways: a list tap moves the map marker through OfficeSelectedInList, while the fragment reports
 * marker taps, map taps, moves and zoom through IRedeliveryOffset, and these select the matching
 * list entry. The select button is enabled only while an office is chosen, and its handler
 * validates the email and submits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Interfaces.Redelivery;
using Library.SelveTor.Portable.Models.RedeliveryInflight;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyServicesNearYou;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
    /// <summary>
    /// Choosing the office an item is collected from: the Post Offices and/or delivery offices near
    /// the item, on a map and in a list kept in step, then the confirmation email and submit.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
    public class RedeliveryInflightOfficeActivity : RedeliveryInflightBaseActivity, IRedeliveryOffset, INetworkAndHttpClient<ServicesNearYouModel>
    {
        /// <summary>
        /// Office type codes compared in ButtonSelectClick; only DeliveryOfficeType is tested
        /// there, so any other type is submitted with the post office suffix.
        /// </summary>
        public const string PostOfficeType = "PO";
        public const string DeliveryOfficeType = "DO";

        private RedeliveryInflightOfficeMapFragment mapFragment;
        private RedeliveryOfficeAdapter adapter;
        private MaterialTextInput Email;
        private InputValidator EmailValidator;
        private ButtonPrimary button_select;
        /// <summary>
        /// The last zoom level acted on. It starts at 0, so the first ZoomChanged call with a level
        /// above 0.01 recentres the map.
        /// </summary>
        private float zoom;

        public override TealiumViewType ViewToTrackOnRender => LoginTokenHelper.IsAnonymousUser ? TealiumViewType.AnonRedeliveryInflight_ChooseAnOffice : TealiumViewType.RedeliveryInflight_ChooseAnOffice;

        protected override int ContentViewId => Resource.Layout.activity_redelivery_inflight_office;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            new CustomToolbar(this, isFromBookARedelivery ? StringResource.book_a_redelivery : StringResource.change_delivery_option);
            var progress = RedeliveryInflightProgressModel.Instance;
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_office_title), StringResource.choose_where_to_collect_your_item, FontSizeType.Title, FontFaceType.Bold, ColorHelper.BlackHex000000);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_office_date), $"{StringResource.your_chosen_date_is} {RedeliveryHelper.GetDayOfTheWeekDateInflightRedelivery(progress.DeliveryDate)}", FontSizeType.Medium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            // The fragment reports marker taps, map taps, moves and zoom back to this activity
            // through the IRedeliveryOffset reference set here.
            mapFragment = new RedeliveryInflightOfficeMapFragment { iRedeliveryOffset = this };
            SupportFragmentManager.BeginTransaction().Add(Resource.Id.fl_office_map, mapFragment, "fragment_office_map").Commit();

            adapter = new RedeliveryOfficeAdapter(this, OfficeSelectedInList);
            var list = FindViewById<RecyclerView>(Resource.Id.rv_offices);
            list.SetLayoutManager(new LinearLayoutManager(this));
            list.SetAdapter(adapter);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_office_email), LoginTokenHelper.IsAnonymousUser ? StringResource.enter_your_email : StringResource.confirm_your_email, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            var optionEmail = RedeliveryHelper.GetLastOptionEmail(new KeyChainHelper().GetKeyChainValue("EmailAuth").Key,
                progress.OptionsModel?.MailPieces?.Details?.UpdatedNotificationEmail, progress.OptionsModel?.MailPieces?.Details?.OriginalNotificationEmail);
            Email = new MaterialTextInput(FindViewById<TextInputLayout>(Resource.Id.til_office_email), FindViewById<TextInputEditText>(Resource.Id.et_office_email));
            EmailValidator = new InputValidator();
            EmailValidator.AddInput(Email, new List<Validator<string>> { new RegexMatchValidator(Utilities.RegistrationEmailRegex, StringResource.please_enter_a_valid_email_address) });
            Email.Input.Enabled = optionEmail.Item1;
            if (!LoginTokenHelper.IsAnonymousUser)
            {
                Email.Input.Text = optionEmail.Item2;
            }
            FontHelper.SetEmailEditText(Email.Input);

            button_select = FindViewById<ButtonPrimary>(Resource.Id.button_select_office);
            button_select.Text = StringResource.select_this_location;
            // The button stays disabled until the list or the map chooses an office.
            button_select.Enabled = false;
            button_select.Click += ButtonSelectClick;

            // The mail piece, postcode and the progress model's HasDeliveryOffice and
            // HasPostOffice flags are passed; the reply arrives in Success or FailedNetwork.
            _ = ConnectionManager.StartOfficesRequestAsync(progress.OptionsModel?.MailPieces?.MailPieceId, progress.PostCode, progress.HasDeliveryOffice, progress.HasPostOffice);
        }

        private void OfficeSelectedInList(OfficeLocation office)
        {
            mapFragment.SetSelectedMarker(office);
            // A null office clears the map marker and disables the select button.
            button_select.Enabled = office != null;
        }

        /// <summary>A marker tapped on the map chooses its office in the list once its info window is open.</summary>
        public void MarkerSelected()
        {
            // Post defers the read until the current event on the map view has finished, so
            // GetSelectedMarker is read after the tap has been handled.
            FindViewById<View>(Resource.Id.fl_office_map).Post(() =>
            {
                // A marker whose Tag is not info-window data gives a null office, which clears the
                // list selection and disables the button.
                var office = (mapFragment.GetSelectedMarker()?.Tag as ServicesNearYouInfoWindowData)?.OfficeLocation;
                adapter.Select(office);
                button_select.Enabled = adapter.SelectedOffice != null;
            });
        }

        /// <summary>A tap on the map away from the markers leaves no office chosen.</summary>
        public void MapTapped()
        {
            mapFragment.SetSelectedMarker(null);
            adapter.Select(null);
            button_select.Enabled = false;
        }

        /// <summary>Moving the map closes the keyboard, as the email field loses the user's attention.</summary>
        public void MapMoved() => KeyboardHelper.DismissKeyboard(this);

        /// <summary>Zooming keeps the chosen office in the middle of the map.</summary>
        public void ZoomChanged(float newZoom)
        {
            // Changes of 0.01 or less are ignored. For example, going from 14.0 to 14.005 does
            // nothing, while going from 14.0 to 14.5 stores 14.5 and recentres on the selected
            // marker.
            if (Math.Abs(newZoom - zoom) > 0.01f)
            {
                zoom = newZoom;
                mapFragment.CenterMarker(mapFragment.GetSelectedMarker());
            }
        }

        void INetworkAndHttpClient<ServicesNearYouModel>.Success(ServicesNearYouModel model)
        {
            // Offices with no distance sort last through double.MaxValue; for example, distances
            // 1.2, none and 0.4 are ordered 0.4, 1.2, none. A null model or list gives an empty
            // list.
            var offices = model?.OfficeLocations?.OrderBy(x => x.LocationDetails?.Distance ?? double.MaxValue).ToList() ?? new List<OfficeLocation>();
            adapter.Update(offices);
            // Old markers are removed before the map is redrawn, so offices from an earlier reply
            // do not linger; the map update is not awaited and gets an empty model when the reply
            // is null.
            mapFragment.RemoveAllMarkers();
            _ = mapFragment.UpdateMapAsync(model ?? new ServicesNearYouModel());
            // With no offices the map and list are still cleared, and the user is told that
            // nothing is available.
            if (offices.Count == 0)
            {
                TooltipDialog.ShowOkDialog(this, null, StringResource.no_options_are_currently_available_for_);
            }
        }

        void INetworkAndHttpClient<ServicesNearYouModel>.FailedNetwork(NetworkError model)
        {
            TooltipDialog.ShowOkDialog(this, model.Title, model.Message);
        }

        /// <summary>
        /// The option submitted follows the office's type when the day offers both kinds; the
        /// office becomes the address of the option.
        /// </summary>
        private void ButtonSelectClick(object sender, EventArgs e)
        {
            KeyboardHelper.DismissKeyboard(this);
            var office = adapter.SelectedOffice;
            // Validate runs before the office check, so the email field's error shows even when no
            // office is chosen.
            EmailValidator.Validate();
            if (office == null)
            {
                TooltipDialog.ShowOkDialog(this, null, StringResource.please_select_the_required_information);
                return;
            }
            if (!Utilities.IsValidEmail(Email.Value) || !EmailValidator.IsValid)
            {
                ViewHelper.ScrollToView(FindViewById<ScrollviewPrimary>(Resource.Id.scrollview), Email.Input);
                return;
            }
            var progress = RedeliveryInflightProgressModel.Instance;
            // Takes the dated options for the chosen delivery date, flattens their option lists (a
            // null list counts as empty), and picks the first option type that ends with the
            // suffix name, ignoring case. For example, choosing a delivery office selects the
            // first type ending in deliveryOfficeInflight. If no such type exists, the progress
            // model's current option type is kept.
            var suffix = office.Type == DeliveryOfficeType ? RedeliveryOptionSuffixType.deliveryOfficeInflight : RedeliveryOptionSuffixType.postOfficeInflight;
            var optionType = progress.OptionsModel?.MailPieces?.DatewiseOptions?.Where(x => x.OptDt.Date == progress.DeliveryDate.Date)
                .SelectMany(x => x.Option ?? new List<InflightOption>())
                .FirstOrDefault(x => x.OptionType?.EndsWith(suffix.ToString(), StringComparison.OrdinalIgnoreCase) == true)?.OptionType ?? progress.OptionType;
            progress.SetOptionType(optionType);
            var details = office.OfficeDetails;
            // The office's fields fill the post address; fields the office has no match for are
            // empty strings, and the country is fixed to "GB".
            var address = new RIOptionsPostAddress(details?.Name, string.Empty, details?.Address1, details?.Address2, details?.Address3, string.Empty, string.Empty,
                string.Empty, details?.Town, string.Empty, details?.Postcode, "GB");
            var postDetails = new RIOptionsPostOptionDetails(DateTime.Now, progress.DeliveryDate, optionType, Email.Value);
            progress.SetOfficeLocation(office);
            // Blank parts are dropped before joining. For example, a name, a town and a postcode
            // with a blank first line give "name, town, postcode".
            progress.SetAddressLabel(string.Join(", ", new[] { details?.Name, details?.Address1, details?.Town, details?.Postcode }.Where(x => !string.IsNullOrWhiteSpace(x))));
            progress.SetEmail(Email.Value);
            progress.SetOptionsPostDetails(postDetails);
            progress.SetOptionsPostAddress(address);
            // The office and the label, email, details and address are all stored on the progress
            // model before the post starts.
            _ = StartOptionsPostAsync(progress.OptionsModel?.MailPieces?.MailPieceId, progress.PostCode, postDetails, address, null);
        }
    }
}
