/*
 * Lets the user choose where to redeliver from three radio-style rows: the original address, a
 * nearby address, or a local post office. Three bool fields act as one-shot requests. A row click
 * sets one of them, and ItemSelection highlights that row, clears all three flags and writes the
 * matching RedeliveryWhereType into the shared RedeliveryModel singleton. SetContentView
 * highlights the original address, restores the saved type, hides the neighbour row when the item
 * types disallow it, and then reselects from the saved type. Continue routes to the next activity
 * according to the stored type.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperUI;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using static Android.Views.View;
using R = SelveTor.Droid.Resource;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;

namespace SelveTor.Droid.JourneyRedelivery.Redelivery
{
    using Accessibility = SelveTor.Droid.Accessibility.TalkBackHelper;

    [Activity(WindowSoftInputMode = SoftInput.AdjustPan)]
    public class Redelivery6WhereActivity : RedeliveryDetailBaseActivity
    {
        private LinearLayoutRadioButton linear_layout_original_address;
        private LinearLayoutRadioButton linear_layout_to_a_neighbour;
        private LinearLayoutRadioButton linear_layout_local_post_office_select;

        /// <summary>
        /// These flags are only true between a click or setup step and the next ItemSelection call,
        /// which resets them all to false.
        /// </summary>
        private bool is_linear_layout_original_address;
        private bool is_linear_layout_to_a_neighbour;
        private bool is_linear_layout_local_post_office_select;

        private ButtonPrimary button_next;

        protected override bool DisplayWarningOnNavigateAway { get { return true; } }

        public override TealiumViewType ViewToTrackOnRender
        {
            get { return TealiumViewType.Redelivery_WhereToDeliver; }
        }

        protected override void SetContentView()
        {
            SetContentView(R.Layout.layout_redelivery_redelivery6_where_activity);
            new CustomToolbar(this, StringResource.book_a_redelivery);

            TextviewPrimary textview_1 = FindViewById<TextviewPrimary>(R.Id.textview_1);
            FontHelper.SetStyle(this, textview_1, StringResource.where_would_you_like_your_item_redelivered_to,
                FontSizeType.SECONDARY_HEADING, FontFaceType.REGULAR, ColorHelper.BlackHex2A2A2D);

            // original address
            linear_layout_original_address = FindViewById<LinearLayoutRadioButton>(R.Id.linear_layout_original_address);
            linear_layout_original_address.InflateRadioButton(RedeliveryModel.Instance.GetOriginalAddressDisplayNewLines(), StringResource.original_address);
            linear_layout_original_address.Click += (s, e) => {
                this.is_linear_layout_original_address = true;
                this.ItemSelection();
            };

            // The redelivery address is reset to the original address on every render, whatever
            // option was saved before.
            RedeliveryModel.Instance.RedeliveryAddress = RedeliveryModel.Instance.GetOriginalAddressDisplay();

            linear_layout_to_a_neighbour = FindViewById<LinearLayoutRadioButton>(R.Id.linear_layout_to_a_neighbour);
            linear_layout_to_a_neighbour.InflateRadioButton(StringResource.a_nearby_address, null);

            linear_layout_to_a_neighbour.Click += (s, e) => {
                this.is_linear_layout_to_a_neighbour = true;
                this.ItemSelection();
            };

            linear_layout_local_post_office_select = FindViewById<LinearLayoutRadioButton>(R.Id.linear_layout_local_post_office_select);
            linear_layout_local_post_office_select.InflateRadioButton(StringResource.local_post_office_r, null);
            linear_layout_local_post_office_select.Click += (s, e) => {
                this.is_linear_layout_local_post_office_select = true;
                this.ItemSelection();
            };

            // ItemSelection overwrites the model's type, so the saved value is captured first. The
            // original row is highlighted as a default, then the saved type is put back for the
            // checks and the switch that follow.
            RedeliveryWhereType savedWhereType = RedeliveryModel.Instance.RedeliveryWhereType;
            this.is_linear_layout_original_address = true;
            this.ItemSelection();
            RedeliveryModel.Instance.RedeliveryWhereType = savedWhereType;

            // Set up
            linear_layout_original_address.ContentDescription = RedeliveryModel.Instance.GetOriginalAddressDisplay() + Accessibility.SuffixTalkbackPause(AccessibilityResource.button) + "1 of 3";
            // The position text is fixed at 2 of 3, even when this row is later hidden.
            linear_layout_to_a_neighbour.ContentDescription = StringResource.a_nearby_address + Accessibility.SuffixTalkbackPause(AccessibilityResource.button) + "2 of 3";
            linear_layout_local_post_office_select.ContentDescription = StringResource.post_office_r + Accessibility.SuffixTalkbackPause(AccessibilityResource.button) + "3 of 3";
            // This must run before the switch: a saved DeliverNeighbour that is no longer
            // available becomes None here, so the switch selects the original address instead.
            this.IsDeliverToNeighbourEnabled();

            button_next = FindViewById<ButtonPrimary>(R.Id.button_next);
            button_next.Text = StringResource.continue_;
            button_next.Enabled = true;
            button_next.Click += ButtoNextClick;

            // None and OriginalAddress both select the original row. Any other value hits default,
            // which leaves the original row highlighted from the setup above while the model keeps
            // that other value.
            switch (RedeliveryModel.Instance.RedeliveryWhereType)
            {
                case RedeliveryWhereType.None:
                case RedeliveryWhereType.OriginalAddress:
                    is_linear_layout_original_address = true;
                    ItemSelection();
                    break;
                case RedeliveryWhereType.DeliverNeighbour:
                    is_linear_layout_to_a_neighbour = true;
                    ItemSelection();
                    break;
                case RedeliveryWhereType.DeliverToPostOffice:
                    this.is_linear_layout_local_post_office_select = true;
                    this.ItemSelection();
                    break;
                default:
                    break;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            button_next.Click -= ButtoNextClick;
        }

        /// <summary>
        /// Checks the flags in a fixed order: post office, then original address, then neighbour.
        /// Each branch clears all three flags, so at most one branch runs per call; if several
        /// flags were set, the post office wins. With no flag set, neither the rows nor the model
        /// change.
        /// </summary>
        private void ItemSelection()
        {
            if (this.is_linear_layout_local_post_office_select)
            {
                linear_layout_original_address.SetSelected(false);
                linear_layout_to_a_neighbour.SetSelected(false);
                linear_layout_local_post_office_select.SetSelected(true);
                this.is_linear_layout_to_a_neighbour = false;
                this.is_linear_layout_original_address = false;
                this.is_linear_layout_local_post_office_select = false;
                RedeliveryModel.Instance.RedeliveryWhereType = RedeliveryWhereType.DeliverToPostOffice;
            }

            if (this.is_linear_layout_original_address)
            {
                linear_layout_original_address.SetSelected(true);
                linear_layout_to_a_neighbour.SetSelected(false);
                linear_layout_local_post_office_select.SetSelected(false);
                this.is_linear_layout_local_post_office_select = false;
                this.is_linear_layout_to_a_neighbour = false;
                this.is_linear_layout_original_address = false;
                RedeliveryModel.Instance.RedeliveryWhereType = RedeliveryWhereType.OriginalAddress;
            }

            if (this.is_linear_layout_to_a_neighbour)
            {
                linear_layout_original_address.SetSelected(false);
                linear_layout_to_a_neighbour.SetSelected(true);
                linear_layout_local_post_office_select.SetSelected(false);
                this.is_linear_layout_local_post_office_select = false;
                this.is_linear_layout_original_address = false;
                this.is_linear_layout_to_a_neighbour = false;
                RedeliveryModel.Instance.RedeliveryWhereType = RedeliveryWhereType.DeliverNeighbour;
            }
        }


        private void IsDeliverToNeighbourEnabled()
        {
            // The row is only hidden when the helper reports that the neighbour option is
            // unavailable for the item type list; otherwise it stays as set up.
            if (RedeliveryModel.Instance != null &&
                 !RedeliveryHelper.IsDeliverToNeighbourOptionAvailable(RedeliveryModel.Instance.ItemTypeNameList))
            {
                linear_layout_to_a_neighbour.Visibility = ViewStates.Gone;
                linear_layout_to_a_neighbour.ContentDescription = StringResource.a_nearby_address_unavailable
                    + Accessibility.SuffixTalkbackPause(AccessibilityResource.button) + "2 of 3";

                if (RedeliveryModel.Instance.RedeliveryWhereType == RedeliveryWhereType.DeliverNeighbour)
                {
                    // Resetting to None keeps the model from pointing at an option the user can no
                    // longer see.
                    RedeliveryModel.Instance.RedeliveryWhereType = RedeliveryWhereType.None;
                }
            }
        }

        /// <summary>
        /// Routes by the stored type: the neighbour option marks the nearby-address preference and
        /// opens the address screen, the post office opens the office screen, and any other value,
        /// including None, goes to the check screen.
        /// </summary>
        private void ShowCheckDetailsView()
        {
            if (RedeliveryModel.Instance.RedeliveryWhereType == RedeliveryWhereType.DeliverNeighbour)
            {
                PreferencesHelper.SetIsNearByAddress(this, true);
                TransitionHelper.StartActivity<Redelivery3AddressActivity>(this, this.thisViewType, TransitionAnimationType.None);
            }
            else if (RedeliveryModel.Instance.RedeliveryWhereType == RedeliveryWhereType.DeliverToPostOffice)
            {
                TransitionHelper.StartActivity<Redelivery7WhereOfficeActivity>(this, this.thisViewType, TransitionAnimationType.None);
            }
            else
            {
                TransitionHelper.StartActivity<Redelivery8CheckActivity>(this, this.thisViewType, TransitionAnimationType.None);
            }
        }

        void ButtoNextClick(object sender, EventArgs e)
        {
            // ShowCheckDetailsView reads RedeliveryWhereType after this call, so the selection is
            // recorded first.
            RedeliveryModel.Instance.SetWhereToSelection();

            this.ShowCheckDetailsView();
        }
    }
}
