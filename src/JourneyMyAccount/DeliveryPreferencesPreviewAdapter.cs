/*
 * Binds the delivery-preference cards to the ViewPager2 and defines the page-change callback type
 * the activity registers. Every position uses one layout and one holder type. OnBindViewHolder
 * fills the title, HTML-formatted message, secondary message, image and colours from the
 * OnboardingModel at that position. The callback keeps only a weak reference to its activity.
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
using Android.Text;
using Android.Util;
using SelveTor.Droid.Activities;
using SelveTor.Droid.JourneyMyAccount;
using AndroidX.RecyclerView.Widget;


namespace SelveTor.Droid.JourneyMyAccount
{
    class DeliveryPreferencesPreviewAdapter : RecyclerView.Adapter
    {
        DeliveryPreferencesPreviewActivity activity;
        List<OnboardingModel> carouselData;

        public DeliveryPreferencesPreviewAdapter(List<OnboardingModel> carouselData, DeliveryPreferencesPreviewActivity activity)
        {
            this.carouselData = carouselData;
            this.activity = activity;
        }

        /// <summary>
        /// pos only guards against a bad position. A negative position gives a negative remainder
        /// (for example -3 % 2 = -1), which is reset to 0 and reported to Sentry. An empty list
        /// makes the modulo throw DivideByZeroException. The same layout id is returned whatever
        /// pos is.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var pos = position % carouselData.Count;
            if (pos < 0 || pos >= carouselData.Count)
            {
                pos = 0;
                SentryAnalyticsHelper.TrackEvent(this.GetType(),
                                   $"'{nameof(pos)}' is out of range of 'carouselData' list.",
                                   null);
            }

            return Resource.Layout.delivery_preferences_preview_layout1;
        }

        public override int ItemCount => carouselData.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
     
            // viewType is not consulted, so every holder is built from the single card layout.
            var view = LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.delivery_preferences_preview_layout1, parent, false);
            return new DeliveryPreferencesPreviewLayoutOneViewHolder(view);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The modulo maps position into the list, and an empty list throws here just as in
            // GetItemViewType.
            var pos = position % carouselData.Count;
            var data = carouselData[pos];

            if(holder is DeliveryPreferencesPreviewLayoutOneViewHolder viewHolder)
            {
                FontHelper.SetStyle(activity?.ApplicationContext, viewHolder.Title, data.Title, FontSizeType.H2, FontFaceType.Bold, ColorHelper.WarmRedHexB70D12);
                FontHelper.SetStyle(activity?.ApplicationContext, viewHolder.Message, data.Message, FontSizeType.R2x, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                // Replaces the plain text that SetStyle just assigned with the HTML-parsed
                // Message, so markup in the string is rendered; legacy mode separates block
                // elements with blank lines.
                viewHolder.Message.TextFormatted = Html.FromHtml(data.Message, FromHtmlOptions.ModeLegacy);
                FontHelper.SetStyle(activity?.ApplicationContext, viewHolder.Message2, data.Message2, FontSizeType.R1x, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                viewHolder.ImageView.SetImageResource(data.Image);
                viewHolder.ImageView.SetScaleType(ImageView.ScaleType.FitEnd);
                // The top panel takes the card's BackgroundColor, while the bottom panel is the
                // same red for every card.
                viewHolder.LinearLayoutTop.SetBackgroundColor(data.BackgroundColor);
                viewHolder.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
            }
        }

        const string imageTag = "iTag";
    }

    class DeliveryPreferencesPreviewPagerCallback : AndroidX.ViewPager2.Widget.ViewPager2.OnPageChangeCallback
    {
        /// <summary>
        /// Held weakly, so a pager that outlives the activity does not keep it alive.
        /// </summary>
        private WeakReference<DeliveryPreferencesPreviewActivity> _parentReference;

        public DeliveryPreferencesPreviewActivity Parent
        {
            get
            {
                // Returns null when no parent was set or the activity has been collected, so
                // callers must check.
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
                this._parentReference = new WeakReference<DeliveryPreferencesPreviewActivity>(value);
            }
        }
        public DeliveryPreferencesPreviewPagerCallback(DeliveryPreferencesPreviewActivity DeliveryPreferencesPreviewActivity)
        {
            Parent = DeliveryPreferencesPreviewActivity;
        }
    }
}
