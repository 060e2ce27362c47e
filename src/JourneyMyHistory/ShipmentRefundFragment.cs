/*
 * Shows a refund-request form with a picker of refund reasons and raises OnSubmitRefundReasonEvent
 * with the chosen reason's code. The picker options and the code lookup both read
 * TransactionHistoryCache.Instance.RefundReasonsModel, so it must be filled before the view is
 * created. Selecting a reason stores its code in refundReasonCode, and SubmitRefund hands that
 * code to subscribers. The submit button starts disabled and is enabled through the field's
 * PropertyChanged event once the field validates as non-empty.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyMyHistory
{
    public class ShipmentRefundFragment : Fragment
    {
        /// <summary>
        /// Raised with the selected reason code, which is null if the picked text matched no
        /// reason.
        /// </summary>
        public event EventHandler<string> OnSubmitRefundReasonEvent;

        /// <summary>
        /// Wraps the reason input with a non-empty validator; its validity drives the submit
        /// button.
        /// </summary>
        public EditField RefundReason { get; private set; }

        private ButtonPrimary submitRefund;
        private string refundReasonCode;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Inflates the layout without attaching it; the fragment manager adds the returned
            // view to the container.
            View refundView = inflater.Inflate(Resource.Layout.fragment_request_refund, container, false);

            FontHelper.SetStyle(Activity, refundView.FindViewById<TextviewPrimary>(Resource.Id.tv_request_refund),
                StringResource.request_refund, Library.SelveTor.Portable.Enums.FontSizeType.x34,
                Library.SelveTor.Portable.Enums.FontFaceType.Bold, ColorHelper.BlackHex000000);

            FontHelper.SetStyle(Activity, refundView.FindViewById<TextviewPrimary>(Resource.Id.txt_you_are_requesting), 
                StringResource.you_are_requesting_a_refund_for_1_item, Library.SelveTor.Portable.Enums.FontSizeType.x16,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.BlackHex2A2A2D);

            FontHelper.SetStyle(Activity, refundView.FindViewById<TextviewPrimary>(Resource.Id.tv_provide_a_reason),
                StringResource.please_provide_a_reason_for_this_refund_request, Library.SelveTor.Portable.Enums.FontSizeType.x16,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.BlackHex2A2A2D);

            RefundReason = new EditField(refundView.FindViewById<EditTextPrimary>(Resource.Id.et_order_refund_reason), new StringNotEmptyValidator());

            RefundReason.Input.SetPicker(StringResource.select_a_reason, TransactionHistoryCache.Instance.RefundReasonsModel.RefundReasons.Select(x => x.Reason).ToArray(), selectedValue =>
            {
                // Maps the displayed text back to its code using the first exact match. With two
                // reasons of the same text, the first one's code wins.
                refundReasonCode = TransactionHistoryCache.Instance.RefundReasonsModel.RefundReasons.Where(x => x.Reason.Equals(selectedValue)).FirstOrDefault()?.Code;
                TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.PurchaseHistoryRequestRefund.SelectAReasonEvent(refundReasonCode));  
                // Moves TalkBack focus to the notice below the picker after a choice.
                TalkBackHelper.SendFocus(refundView.FindViewById<TextviewPrimary>(Resource.Id.tv_please_be_aware));
            });

            RefundReason.PropertyChanged += EditFieldPropertyChanged;

            FontHelper.SetStyle(Activity, refundView.FindViewById<TextviewPrimary>(Resource.Id.tv_please_be_aware),
                StringResource.please_be_aware_that_labels, Library.SelveTor.Portable.Enums.FontSizeType.x12,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.BlackHex2A2A2D);

            submitRefund = refundView.FindViewById<ButtonPrimary>(Resource.Id.button_print_avery_submit);
            submitRefund.Text = StringResource.request_refund;
            submitRefund.Enabled = false;
            submitRefund.Click += SubmitRefund;

            TealiumHelper.TrackView(Activity?.Application, TealiumViewType.PurchaseHistoryRequestRefund);

            return refundView;
        }

        protected void EditFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var editField = sender as EditField;

            // The button is enabled only when the sender is an EditField that reports itself
            // valid; this handler never sets it back to disabled.
            if (editField != null && editField.IsValid)
            {
                submitRefund.Enabled = true;
            }
        }

        private void SubmitRefund(object sender, EventArgs e)
        {
            // With no subscribers this does nothing.
            OnSubmitRefundReasonEvent?.Invoke(this, refundReasonCode);
        }

    }
}
