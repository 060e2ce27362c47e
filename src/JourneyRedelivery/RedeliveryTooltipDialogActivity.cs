/*
 * Builds a help dialog, opened from the redelivery menu toolbar, with four tappable link texts and
 * an OK button that dismisses it. Each link text gets an accessibility description made of its
 * label plus a link suffix and is styled with the same pair of red colors. Each one calls its own
 * handler, which passes a fixed link type, together with the dialog's owning activity, to an
 * external browser link.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperGeneral;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using System;
using static Library.SelveTor.Shared.Helper.ColorHelper;

namespace SelveTor.Droid.JourneyRedelivery
{
    public class RedeliveryTooltipDialogActivity : BaseDialog
    {
        ButtonPrimary btn_Ok;

        /// <summary>
        /// The activity is passed to the base dialog, and the link handlers later read it through
        /// the inherited activity field.
        /// </summary>
        public RedeliveryTooltipDialogActivity(Activity activity) : base(activity) { }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.fragment_redelivery_tooltip);

            TextviewPrimary secondss = FindViewById<TextviewPrimary>(Resource.Id.tv_hint_seconds);
            // Screen readers get the visible label followed by the link suffix, so each row is
            // announced as a link.
            secondss.ContentDescription = StringResource.what_is_a_something_for_you_card + AccessibilityResource.link;
            secondss.SetTextLink(StringResource.what_is_a_something_for_you_card, RedHexD40918, WarmRedHexB70D12, LinkOneClick);

            // The chevron images only decorate the rows; in this code clicks are wired on the
            // texts, not on these images.
            FindViewById<ImageView>(Resource.Id.btn_more_seconds).SetImageResource(Resource.Drawable.chevron_right);

            TextviewPrimary needHelp = FindViewById<TextviewPrimary>(Resource.Id.tv_hint_need_help);
            needHelp.ContentDescription = StringResource.need_help_with_booking_a_redelivery + AccessibilityResource.link;
            needHelp.SetTextLink(StringResource.need_help_with_booking_a_redelivery, RedHexD40918, WarmRedHexB70D12, LinkTwoClick);

            FindViewById<ImageView>(Resource.Id.btn_more_need_help).SetImageResource(Resource.Drawable.chevron_right);

            TextviewPrimary lostCard = FindViewById<TextviewPrimary>(Resource.Id.tv_hint_lost_card);
            lostCard.ContentDescription = StringResource.i_lost_the_something_for_you_card + AccessibilityResource.link;
            lostCard.SetTextLink(StringResource.i_lost_the_something_for_you_card, RedHexD40918, WarmRedHexB70D12, LinkThreeClick);

            FindViewById<ImageView>(Resource.Id.btn_more_lost_card).SetImageResource(Resource.Drawable.chevron_right);

            TextviewPrimary whatHappens = FindViewById<TextviewPrimary>(Resource.Id.tv_hint_what_happens);
            whatHappens.ContentDescription = StringResource.whats_happens_if_you_cant_deliver_my_mail + AccessibilityResource.link;
            whatHappens.SetTextLink(StringResource.whats_happens_if_you_cant_deliver_my_mail, RedHexD40918, WarmRedHexB70D12, LinkFourClick);

            FindViewById<ImageView>(Resource.Id.btn_more_what_happens).SetImageResource(Resource.Drawable.chevron_right);

            btn_Ok = FindViewById<ButtonPrimary>(Resource.Id.btn_ok);
            btn_Ok.Click += OnOkClick;
            btn_Ok.Text = StringResource.ok;
        }

        /// <summary>
        /// Each handler only constructs an ExternalBrowserLink from its link type; the instance is
        /// not kept, and the handler does not dismiss the dialog.
        /// </summary>
        void LinkOneClick() => new ExternalBrowserLink(activity, ExternalBrowserLinkType.SomethingForYouCard);
        void LinkTwoClick() => new ExternalBrowserLink(activity, ExternalBrowserLinkType.RedeliveryHelpAndAdvice);
        void LinkThreeClick() => new ExternalBrowserLink(activity, ExternalBrowserLinkType.RedeliveryLostCard);
        void LinkFourClick() => new ExternalBrowserLink(activity, ExternalBrowserLinkType.RedeliveryCantBeDelivered);

        void OnOkClick(object sender, EventArgs e) => Dismiss();
    }
}
