/*
 * Lets the user pick a redelivery date from a read-only drop-down that is filled from a
 * delivery-dates request. SetContentView wires the views and starts the request. The explicit
 * Success and FailedNetwork implementations of the network callback interface then either fill the
 * drop-down or show a dialog. Continue copies the chosen display string into the shared
 * RedeliveryModel singleton and opens the "where" step. Because the formatted text itself is
 * stored, a saved choice is only restored on a later visit if Success formats an incoming date to
 * exactly the same string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using System.Linq;
using Android.Views;
using System.Threading.Tasks;
using Android.Widget;
using System.ComponentModel;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using Library.SelveTor.Portable.Tealium;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.JourneyRedelivery.Inflight;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using Google.Android.Material.TextField;
using ListenerHelper = SelveTor.Droid.JourneyRedelivery.Inflight.DropDownClickListener;
using ListAdapter = SelveTor.Droid.JourneyRedelivery.Inflight.DropDownListAdapter;
using R = SelveTor.Droid.Resource;

namespace SelveTor.Droid.JourneyRedelivery.Redelivery
{
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan)]
    public class Redelivery5WhenActivity : RedeliveryDetailBaseActivity, Library.SelveTor.Portable.Interfaces.INetworkAndHttpClient<RedeliveryDatesModel>
    {
        private ButtonPrimary button_next;
        private TextviewPrimary text_view_redelivery_date;
        private TextviewPrimary text_view_link_why_can_I_only;
        private ScrollviewPrimary scrollview;
        private MaterialAutoCompleteTextView RedeliveryNewDate;

        protected override bool DisplayWarningOnNavigateAway { get { return true; } }

        public override TealiumViewType ViewToTrackOnRender
        {
            get { return TealiumViewType.Redelivery_WhenToDeliver; }
        }

        protected override void SetContentView()
        {
            SetContentView(R.Layout.layout_redelivery_redelivery5_when_activity);
            new CustomToolbar(this, StringResource.book_a_redelivery);

            scrollview = FindViewById<ScrollviewPrimary>(R.Id.scrollview);

            text_view_redelivery_date = FindViewById<TextviewPrimary>(R.Id.text_view_redelivery_date);
            FontHelper.SetStyle(this, text_view_redelivery_date, StringResource.when_should_we_redeliver_your_item, FontSizeType.SECONDARY_HEADING, FontFaceType.REGULAR, ColorHelper.BlackHex2A2A2D);

            text_view_link_why_can_I_only = FindViewById<TextviewPrimary>(R.Id.text_view_link_why_can_I_only);
            text_view_link_why_can_I_only.SetTextLink(StringResource.why_can_i_only_select_certain_dates, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, DisplayAvailableDatesLink, FontSizeType.Body);
            text_view_link_why_can_I_only.ContentDescription = StringResource.why_can_i_only_select_certain_dates + AccessibilityResource.link;

            RedeliveryNewDate = FindViewById<MaterialAutoCompleteTextView>(R.Id.RedeliveryNewDate);
            // Input type 0 is Android's TYPE_NULL; together with the null key listener, this
            // blocks typing, so the text can only come from a list item.
            RedeliveryNewDate.InputType = 0;
            RedeliveryNewDate.KeyListener = null;

            ListenerHelper clickDropDown = new ListenerHelper();
            RedeliveryNewDate.OnItemClickListener = clickDropDown;

            button_next = FindViewById<ButtonPrimary>(R.Id.button_next);
            button_next.Text = StringResource.continue_;
            button_next.Enabled = true;
            button_next.Click += ButtonConfirmClick;

            // The returned task is not awaited. Any exception from the request is caught and
            // logged inside StartRequestDates, so nothing reaches SetContentView.
            StartRequestDates();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches the handler added in SetContentView, so the button's event no longer
            // references this activity.
            button_next.Click -= ButtonConfirmClick;
        }

        private void DisplayAvailableDatesLink()
        {
            TooltipDialog dialog = new TooltipDialog(this, StringResource.why_can_i_only_select_certain_dates, StringResource.all_slots_may_be_booked_on_our_busiest_days_);
            dialog.AddPositiveButton(this, StringResource.ok, () => { });
            dialog.Show();
        }

        private void UpdateDropDown(MaterialAutoCompleteTextView dropdown, List<string> options)
        {
            // Each call replaces the previous adapter, so a retry after a failed request shows
            // only the latest list of dates.
            dropdown.Adapter = new ListAdapter(
                this, Resource.Layout.cell_spinner,
                options.ToArray());
            dropdown.InputType = 0;
        }

        /// <summary>
        /// Shows or clears a validation error on the EditField's input and on the TextInputLayout
        /// that wraps it, according to the field's IsValid flag.
        /// </summary>
        protected void EditFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var editField = sender as EditField;

            if (editField != null)
            {
                // This assumes the input's grandparent is the TextInputLayout. If it is not, the
                // as-cast yields null, and only the input's own error or default mode changes.
                var inputLayout = (editField.Input.Parent.Parent) as Google.Android.Material.TextField.TextInputLayout;

                if (!editField.IsValid)
                {
                    editField.Input.SetErrorMode();

                    if (inputLayout != null)
                        if (inputLayout.Error != editField.ValidationError)
                        {
                            inputLayout.Error = null;
                            inputLayout.Error = editField.ValidationError;
                            inputLayout.ErrorEnabled = true;
                        }
                }
                else
                {
                    editField.Input.SetDefaultMode();
                    if (inputLayout != null)
                    {
                        inputLayout.Error = null;
                        inputLayout.ErrorEnabled = false;
                    }
                }
            }
        }

        private async Task StartRequestDates()
        {
            try
            {
                // The date on the card is parsed with Convert.ToDateTime under the current
                // culture, then re-emitted as two-digit day, two-digit month and four-digit year
                // with invariant separators. A value that cannot be parsed throws and lands in the
                // catch below.
                await ConnectionManager.StartRequestDeliveryDates(RedeliveryModel.Instance.AddressPostcode, Convert.ToDateTime(RedeliveryModel.Instance.DateOnCardKeyValue).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                // After a logged exception, no dialog is shown and the drop-down stays empty, so
                // Continue will report the required-date error.
                SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(StartRequestDates));
            }
        }
        
        private void OnMorePressed()
        {
            LinkHelper.OpenUrl(this, StringResource.sorry_we_dont_have_that_postcode_link);
        }

        private void ButtonConfirmClick(object sender, EventArgs e)
        {
            KeyboardHelper.DismissKeyboard(this);

            // Empty or whitespace text means nothing was chosen. The field is flagged through
            // InvalidDataAlert and the step does not advance.
            if (string.IsNullOrWhiteSpace(RedeliveryNewDate.Text))
            {
                InvalidDataAlert(scrollview, RedeliveryNewDate, TealiumViewType.Redelivery.ErrorRequiredOnDateIChoose.Message);
                AccView = RedeliveryNewDate;
                return;
            }

            // The display string is stored rather than the server Id; Success compares against
            // this string on a return visit.
            RedeliveryModel.Instance.DisplayWhenToDeliverDate = RedeliveryNewDate.Text;
            TransitionHelper.StartActivity<Redelivery6WhereActivity>(this, this.thisViewType, TransitionAnimationType.None);
        }

        void Library.SelveTor.Portable.Interfaces.INetworkAndHttpClient<RedeliveryDatesModel>.Success(RedeliveryDatesModel model)
        {
            // Each Id must parse exactly as day/month/year under the invariant culture. Ids that
            // fail become null and are filtered out. The survivors are reformatted as weekday
            // name, day, abbreviated month and year, using the current culture because none is
            // passed.
            var dates = model?.RedeliveryDates
                ?.Select(x => DateTime.TryParseExact(x.Id, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
                    ? date.ToString("dddd dd MMM yyyy") : null)
                ?.Where(x => x != null)
                .ToList();

            // With a null model or a null date list, the lifted comparison is false, so these
            // cases fall through to the same dialog as an empty list.
            if (dates?.Count > 0)
            {
                UpdateDropDown(RedeliveryNewDate, dates);
                // The earlier choice is kept only if an identical string is still offered;
                // otherwise the first date is preselected, so the field is never blank after a
                // successful load.
                var selectedDate = dates.Find(x => x == RedeliveryModel.Instance.DisplayWhenToDeliverDate);
                if (selectedDate != null)
                    RedeliveryNewDate.Text = RedeliveryModel.Instance.DisplayWhenToDeliverDate;
                else
                    RedeliveryNewDate.SetText(dates?.FirstOrDefault(), false);
            }
            else
            {
                // No usable dates: the dialog offers going back or opening the more-information
                // link.
                TooltipDialog dialog = new TooltipDialog(this, null, StringResource.sorry_we_dont_have_that_postcode_);
                dialog.AddPositiveButton(this, StringResource.back, () => this.OnBackClicked());
                dialog.AddNegativeButton(this, StringResource.more_information, () => this.OnMorePressed());
                dialog.Show();
            }
        }

        void Library.SelveTor.Portable.Interfaces.INetworkAndHttpClient<RedeliveryDatesModel>.FailedNetwork(NetworkError model)
        {
            TooltipDialog dialog = new TooltipDialog(this, model.Title, model.Message);
            // Try again reruns the whole request. The task is discarded, as on first load.
            dialog.AddPositiveButton(this, StringResource.try_again, () => StartRequestDates());
            dialog.AddNegativeButton(this, StringResource.cancel, () => this.OnBackClicked());
            dialog.Show();
        }
    }
}
