/*
 * Feeds the redelivery preview carousel and picks one of two card layouts from each card's title.
 * Cards titled with the "received a card" or "collect" strings use layout one, whose image link
 * runs ProofOfIdLink; all others use layout three. Holders created for each layout are also kept
 * in public fields, and FreeMemoryLeaks detaches the link handler from the stored layout-one
 * holder. RedeliveryPreviewPagerCallback holds the activity weakly. It moves the activity's page
 * indicator as pages scroll and sends page views to Tealium for positions covered by
 * tealiumViewTypes.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Network;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;
using Android.Text.Method;
using SelveTor.Droid.Activities;
using Android.Util;

namespace SelveTor.Droid.JourneyMyHistory
{
    class RedeliveryPreviewAdapter : RecyclerView.Adapter
    {
        RedeliveryPreviewActivity activity;
        List<OnboardingModel> carouselData;
        View view;
        /// <summary>
        /// Each of these fields holds the most recent holder created for its layout, and creating
        /// another overwrites it.
        /// </summary>
        public SendAnItemPreviewLayoutOneViewHolder headerHolderLayoutOne;
        public SendAnItemPreviewLayoutThreeViewHolder headerHolderLayoutThree;

        public RedeliveryPreviewAdapter(List<OnboardingModel> carouselData, RedeliveryPreviewActivity activity)
        {

            this.activity = activity;
            this.carouselData = carouselData;
        }

        /// <summary>
        /// A negative position yields a negative remainder, which is reported to Sentry and falls
        /// back to layout one, while an empty list throws DivideByZeroException at the modulo.
        /// Otherwise the title decides: only exact equality with one of the two StringResource
        /// values picks layout one, so a title differing by any character gets layout three.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var pos = position % carouselData.Count;
            if (pos < 0 || pos >= carouselData.Count)
            {
                SentryAnalyticsHelper.TrackEvent(this.GetType(),
                                   $"'{nameof(pos)}' is out of range of 'carouselData' list.",
                                   null);
                return Resource.Layout.send_an_item_question_number_1_preview_viewholder_layout1;
            }
            if (carouselData[pos].Title == StringResource.received_a_something_for_you_card || carouselData[pos].Title == StringResource.or_you_can_collect)
            {
                return Resource.Layout.send_an_item_question_number_1_preview_viewholder_layout1;

            }
            else
                return Resource.Layout.send_an_item_question_number_1_preview_viewholder_layout3;
        }

        public override int ItemCount => carouselData.Count;


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {

            // viewType is the layout resource id that GetItemViewType returned, so it is inflated
            // directly before the switch picks the holder type.
            view = LayoutInflater.From(parent.Context).Inflate(viewType, parent, false);
            switch (viewType)
            {

                case Resource.Layout.send_an_item_question_number_1_preview_viewholder_layout1:

                    headerHolderLayoutOne = new SendAnItemPreviewLayoutOneViewHolder(view);
                    // The handler is attached once per created holder, not per bind, so a recycled
                    // holder keeps a single subscription.
                    headerHolderLayoutOne.LinkImageView.Click += ProofOfIdLinkClick;
                    return headerHolderLayoutOne;

                case Resource.Layout.send_an_item_question_number_1_preview_viewholder_layout3:

                    headerHolderLayoutThree = new SendAnItemPreviewLayoutThreeViewHolder(view);
                    return headerHolderLayoutThree;


                default:
                    return null;

            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {

            var pos = position % carouselData.Count;
            var data = carouselData[pos];

            // Holders are recycled across cards, so each branch below sets link visibility, scale
            // type and padding explicitly instead of inheriting whatever the previous card left.
            if (holder is SendAnItemPreviewLayoutOneViewHolder SendAnItemPreviewLayoutOneviewHolder)
            {
                SendAnItemPreviewLayoutOneviewHolder.ImageView.SetImageResource(data.Image);



                FontHelper.SetStyle(activity.ApplicationContext, SendAnItemPreviewLayoutOneviewHolder.Title, data.Title, FontSizeType.L1y, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);



                // Only the collect card shows the link row: a white-tinted arrow icon plus
                // Message2 turned into a tappable link whose action is ProofOfIdLink.
                if (data.Title == StringResource.or_you_can_collect)
                {

                    SendAnItemPreviewLayoutOneviewHolder.LinkLinearLayout.Visibility = ViewStates.Visible;
                    SendAnItemPreviewLayoutOneviewHolder.ImageView.SetScaleType(ImageView.ScaleType.FitCenter);
                    SendAnItemPreviewLayoutOneviewHolder.ImageView.SetPadding(0, 0, 0, 0);
                    FontHelper.SetStyle(activity.ApplicationContext, SendAnItemPreviewLayoutOneviewHolder.Message, data.Message, FontSizeType.R2x, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);

                    ImageviewHelper.SetImageResource(SendAnItemPreviewLayoutOneviewHolder.LinkImageView, DrawableResource.cta_arrow_white, ColorHelper.WhiteHexFFFFFF);

                    // The text link and the arrow image's click handler both end in ProofOfIdLink,
                    // so the two targets behave the same.
                    var linkedText = HyperlinkHelper.Create(data.Message2, data.Message2, ProofOfIdLink);
                    SendAnItemPreviewLayoutOneviewHolder.LinkMessage.SetTextLink(data.Message2,
                                                               ColorHelper.WhiteHexFFFFFF,
                                                               ColorHelper.WhiteHexFFFFFF,
                                                               linkedText,
                                                            StringResource.see_accepted_proof_of_id, null, FontSizeType.R2x);
                }
                else
                {

                    SendAnItemPreviewLayoutOneviewHolder.LinkLinearLayout.Visibility = ViewStates.Gone;
                    FontHelper.SetStyle(activity.ApplicationContext, SendAnItemPreviewLayoutOneviewHolder.Message, data.Message, FontSizeType.R2x, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                    // Other layout-one cards stretch their image and keep 40 pixels of right
                    // padding; the collect card's image is set back to the layout defaults.
                    SendAnItemPreviewLayoutOneviewHolder.ImageView.SetScaleType(ImageView.ScaleType.FitXy);
                    SendAnItemPreviewLayoutOneviewHolder.ImageView.SetPadding(0, 0, 40, 0);

                }

                // The top panel colour comes from the card, while the bottom panel is the same red
                // for every layout-one card.
                SendAnItemPreviewLayoutOneviewHolder.LinearLayoutTop.SetBackgroundColor(data.BackgroundColor);
                SendAnItemPreviewLayoutOneviewHolder.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
            }
            else if (holder is SendAnItemPreviewLayoutThreeViewHolder SendAnItemPreviewLayoutThreeviewHolder)
            {
                // Layout three has no link row, and its image is end-aligned rather than
                // stretched.
                FontHelper.SetStyle(activity.ApplicationContext, SendAnItemPreviewLayoutThreeviewHolder.Message, data.Message, FontSizeType.R2x, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                FontHelper.SetStyle(activity.ApplicationContext, SendAnItemPreviewLayoutThreeviewHolder.Title, data.Title, FontSizeType.L1y, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);
                SendAnItemPreviewLayoutThreeviewHolder.ImageView.SetImageResource(data.Image);
                SendAnItemPreviewLayoutThreeviewHolder.ImageView.SetScaleType(ImageView.ScaleType.FitEnd);
                SendAnItemPreviewLayoutThreeviewHolder.LinearLayoutTop.SetBackgroundColor(data.BackgroundColor);
                SendAnItemPreviewLayoutThreeviewHolder.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
            }

        }

        /// <summary>
        /// Creates an ExternalBrowserLink of type ManageDeliveries with the activity as context and
        /// keeps no reference to it.
        /// </summary>
        void ProofOfIdLink()
        {

            new ExternalBrowserLink(activity, ExternalBrowserLinkType.ManageDeliveries);
        }
        void ProofOfIdLinkClick(object sender, EventArgs args)
        {

            ProofOfIdLink();
        }



        /// <summary>
        /// Detaches the click handler only from the holder stored in headerHolderLayoutOne, then
        /// clears the field so a second call does nothing. headerHolderLayoutThree carries no
        /// handler and is left as it is.
        /// </summary>
        public void FreeMemoryLeaks()
        {
            if (headerHolderLayoutOne != null)
            {
                headerHolderLayoutOne.LinkImageView.Click -= ProofOfIdLinkClick;
                headerHolderLayoutOne = null;
            }

        }

        /// <summary>
        /// While this array is empty, the bounds check in OnPageSelected fails for every position
        /// (0 &lt; 0 is false), so no page view is sent.
        /// </summary>
        public static TealiumViewType[] tealiumViewTypes =
        {
    };


    }
    class RedeliveryPreviewPagerCallback : AndroidX.ViewPager2.Widget.ViewPager2.OnPageChangeCallback
    {
        /// <summary>
        /// Held weakly, so the registered callback does not keep the activity alive.
        /// </summary>
        private WeakReference<RedeliveryPreviewActivity> _parentReference;

        public RedeliveryPreviewActivity Parent
        {
            get
            {
                if (this._parentReference != null && this._parentReference.TryGetTarget(out var reference))
                {
                    return reference;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                this._parentReference = new WeakReference<RedeliveryPreviewActivity>(value);
            }
        }
        public RedeliveryPreviewPagerCallback(RedeliveryPreviewActivity redeliveryPreviewActivity)
        {
            Parent = redeliveryPreviewActivity;
        }

        /// <summary>
        /// During a drag, ViewPager2 reports the first page currently shown as position, so the
        /// indicator follows that index; after the activity is collected, Parent is null and
        /// nothing is updated.
        /// </summary>
        public override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            base.OnPageScrolled(position, positionOffset, positionOffsetPixels);
            Parent?.UpdatePageControl(position);
        }

        public override void OnPageSelected(int position)
        {
            base.OnPageSelected(position);
            // The bounds check keeps indexing inside tealiumViewTypes, and if the activity has
            // been collected, Parent?.Application passes null to TrackView.
            if (position >= 0 && position < RedeliveryPreviewAdapter.tealiumViewTypes.Length)
                TealiumHelper.TrackView(Parent?.Application, RedeliveryPreviewAdapter.tealiumViewTypes[position]);
        }
    }
}
