/*
 * Feeds a carousel of onboarding slides from a list of OnboardingModel items into a RecyclerView.
 * GetItemViewType picks a layout resource id for each item from its title. OnCreateViewHolder
 * inflates the matching layout and wraps it in one of three holder classes. OnBindViewHolder then
 * fills that holder with styled title and message text, an image and background colours. All three
 * steps read the same list, and binding can rewrite an item's Title in it, which later view-type
 * lookups then see.
 */
using System.Collections.Generic;
using Android.Text;
using Android.Views;
using SelveTor.Droid.JourneyAnonymous;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Utils;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;
using Library.SelveTor.Portable.SharedResources;
using Android.Graphics;
using System;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.RecycleView.Adapter
{
    internal class GuestModalAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Supplies the application context used by every SetStyle call in OnBindViewHolder.
        /// </summary>
        private GuestModalActivity activity;
        /// <summary>
        /// Starts empty so the constructor can append to it; the caller's items are copied in, so
        /// later additions to or removals from the caller's list do not reach the adapter.
        /// </summary>
        private List<OnboardingModel> carouselData = new List<OnboardingModel>();

        public GuestModalAdapter(List<OnboardingModel> carouselData, GuestModalActivity activity)
        {
            this.carouselData?.AddRange(carouselData);
            this.activity = activity;
        }

        /// <summary>
        /// Returns a layout resource id as the view type, and OnCreateViewHolder compares against
        /// that id to choose the layout. Only the delivery-preferences title maps to layout two;
        /// every other title, listed or not, gets layout one.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            // For positions inside ItemCount the remainder leaves them unchanged; with 4 items, a
            // position of 5 would map to 1. C#'s remainder keeps the sign of the dividend, so -1
            // stays -1, which the range check below catches.
            var pos = position % carouselData.Count;
            if (pos < 0 || pos >= carouselData.Count)
            {
                // An out-of-range index is reported and falls back to layout one instead of
                // indexing the list.
                SentryAnalyticsHelper.TrackEvent(GetType(), "'pos' is out of range of 'carouselData' list.", null, true, true, null, null, nameof(GetItemViewType));
                return Resource.Layout.layout_guestmodal_carousel_layout_one;
            }

            // Titles are compared here with exact, case-sensitive equality, unlike the
            // case-insensitive check in OnBindViewHolder.
            if (carouselData[pos].Title == StringResource.personalised_tracking)
            {
                return Resource.Layout.layout_guestmodal_carousel_layout_one;
            }

            if (carouselData[pos].Title == StringResource.send_all_your_items)
            {
                return Resource.Layout.layout_guestmodal_carousel_layout_one;
            }

            if (carouselData[pos].Title == StringResource.find_local_selvetor_)
            {
                return Resource.Layout.layout_guestmodal_carousel_layout_one;
            }

            if (carouselData[pos].Title == StringResource.tell_us_your_delivery_preferences)
            {
                return Resource.Layout.layout_guestmodal_carousel_layout_two;
            }

            return Resource.Layout.layout_guestmodal_carousel_layout_one;
        }

        public override int ItemCount
        {
            get
            {
                return carouselData.Count;
            }
        }

        /// <summary>
        /// viewType is the layout id from GetItemViewType; any value other than the layout-one and
        /// layout-two ids falls through to layout three. Inflating with attachToRoot false lets the
        /// RecyclerView attach the view itself.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == Resource.Layout.layout_guestmodal_carousel_layout_one)
            {
                var view = LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.layout_guestmodal_carousel_layout_one, parent, false);
                return new GuestModalCarouselLayoutOneViewHolder(view);
            }

            if (viewType == Resource.Layout.layout_guestmodal_carousel_layout_two)
            {
                var view = LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.layout_guestmodal_carousel_layout_two, parent, false);
                return new GuestModalCarouselLayoutTwoViewHolder(view);
            }

            {
                var view = LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.layout_guestmodal_carousel_layout_three, parent, false);
                return new GuestModalCarouselLayoutThreeViewHolder(view);
            }
        }

        /// <summary>
        /// Resolves the item the same way as GetItemViewType, then styles the holder by its
        /// concrete type; each branch returns, so only one holder type is filled.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var pos = position % carouselData.Count;
            if (pos < 0 || pos >= carouselData.Count)
            {
                // For an out-of-range index the event is logged and the holder is left unbound.
                SentryAnalyticsHelper.TrackEvent(GetType(), "'pos' is out of range of 'carouselData' list.", null, true, true, null, null, nameof(OnBindViewHolder));
                return;
            }

            var model = carouselData[pos];
            // Rewrites the stored title in the shared list, so this item shows the services title
            // from now on. GetItemViewType no longer matches the old title afterwards, but its
            // fallback still yields layout one.
            if (model.Title.Equals(StringResource.find_local_selvetor_, System.StringComparison.OrdinalIgnoreCase))
            {
                model.Title = StringResource.find_local_selvetor_services;
            }
            
            if (holder is GuestModalCarouselLayoutOneViewHolder holderOne)
            {
                // This title is shown as different text from the resource, not the model's own
                // title, and it is not parsed as HTML.
                if (model.Title == StringResource.arrange_a_parcel_collection)
                {
                    activity.ApplicationContext.SetStyle(holderOne.Title, StringResource.arrange_a_collection_from_, FontSizeType.Font26, FontFaceType.Medium, ColorHelper.WhiteHexFFFFFF, null, false);
                }
                else
                {
                    // SetStyle applies font, size and colour first; the next line then replaces
                    // the plain text with the title parsed as legacy-mode HTML, so markup in the
                    // string renders.
                    activity.ApplicationContext.SetStyle(holderOne.Title, model.Title, FontSizeType.Font26, FontFaceType.Medium, ColorHelper.WhiteHexFFFFFF, null, false);
                    holderOne.Title.TextFormatted = Android.Text.Html.FromHtml(model.Title, FromHtmlOptions.ModeLegacy);
                }
                
                activity.ApplicationContext.SetStyle(holderOne.Message, model.Message, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF, null, false);
                // Only this one message is parsed as HTML; every other message stays as the plain
                // text set by SetStyle.
                if (model.Message == StringResource.you_read_that_right_android)
                {
                    holderOne.Message.TextFormatted = Android.Text.Html.FromHtml(model.Message, FromHtmlOptions.ModeLegacy);
                }

                holderOne.ImageView.SetImageResource(model.ImageLarge);

                // The envelope image is pushed right with a 15-pixel right margin instead of a
                // scale-type change; the margin and gravity apply only when the image's parent
                // params are LinearLayout params.
                if (model.ImageLarge == SelveTor.Droid.Resource.Drawable.ic_envelope_white)
                {
                    if (holderOne.ImageView.LayoutParameters is LinearLayout.LayoutParams layoutParams)
                    {
                        layoutParams.SetMargins(0, 0, 15, 0);
                        layoutParams.Gravity = GravityFlags.Right;
                    }
                }
                else
                {
                    holderOne.ImageView.SetScaleType(ImageView.ScaleType.FitEnd);
                }

                // The top area takes the item's own colour, while the bottom area is always the
                // same red.
                holderOne.LinearLayoutTop.SetBackgroundColor(model.BackgroundColor);
                holderOne.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
                
                return;
            }
            
            if (holder is GuestModalCarouselLayoutTwoViewHolder holderTwo)
            {
                // Layouts two and three parse both title and message as HTML, with no per-title
                // special cases.
                activity.ApplicationContext.SetStyle(holderTwo.Title, model.Title, FontSizeType.Font26, FontFaceType.Medium, ColorHelper.WhiteHexFFFFFF, null, false);
                holderTwo.Title.TextFormatted = Android.Text.Html.FromHtml(model.Title, FromHtmlOptions.ModeLegacy);
                activity.ApplicationContext.SetStyle(holderTwo.Message, model.Message, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF, null, false);
                holderTwo.Message.TextFormatted = Android.Text.Html.FromHtml(model.Message, FromHtmlOptions.ModeLegacy);
                holderTwo.ImageView.SetImageResource(model.ImageLarge);
                holderTwo.LinearLayoutTop.SetBackgroundColor(model.BackgroundColor);
                holderTwo.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
                
                return;
            }
            
            if (holder is GuestModalCarouselLayoutThreeViewHolder holderThree)
            {
                activity.ApplicationContext.SetStyle(holderThree.Title, model.Title, FontSizeType.Font26, FontFaceType.Medium, ColorHelper.WhiteHexFFFFFF, null, false);
                holderThree.Title.TextFormatted = Android.Text.Html.FromHtml(model.Title, FromHtmlOptions.ModeLegacy);
                activity.ApplicationContext.SetStyle(holderThree.Message, model.Message, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF, null, false);
                holderThree.Message.TextFormatted = Android.Text.Html.FromHtml(model.Message, FromHtmlOptions.ModeLegacy);
                holderThree.ImageView.SetImageResource(model.ImageLarge);
                // Only layout three sets FitEnd here; layout two keeps the scale type from its
                // layout file.
                holderThree.ImageView.SetScaleType(ImageView.ScaleType.FitEnd);
                holderThree.LinearLayoutTop.SetBackgroundColor(model.BackgroundColor);
                holderThree.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
            }
        }
    }

    /// <summary>
    /// Looks up the layout-one slide's child views once per holder, so binding can set them without
    /// repeated FindViewById calls.
    /// </summary>
    public class GuestModalCarouselLayoutOneViewHolder : RecyclerView.ViewHolder
    {
        public CustomWidgets.TextviewPrimary Title { get; private set; }

        public CustomWidgets.TextviewPrimary Message { get; private set; }

        public ImageView ImageView { get; private set; }
        public LinearLayout LinearLayout { get; set; }
        public LinearLayout LinearLayoutTop { get; set; }
        public LinearLayout LinearLayoutBottom { get; set; }

        public GuestModalCarouselLayoutOneViewHolder(View itemView) : base(itemView)
        {
            LinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.container);
            LinearLayoutTop = itemView.FindViewById<LinearLayout>(Resource.Id.contentTop);
            LinearLayoutBottom = itemView.FindViewById<LinearLayout>(Resource.Id.contentBottom);
            Title = itemView.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.txt_title);
            Message = itemView.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.txt_message);
            ImageView = itemView.FindViewById<ImageView>(Resource.Id.imgView);
        }
    }

    /// <summary>
    /// Looks up the same views as the layout-one holder, but fetches contentTop as a
    /// RelativeLayout, despite the property name, so the layout-three file must declare it as one.
    /// </summary>
    public class GuestModalCarouselLayoutThreeViewHolder : RecyclerView.ViewHolder
    {
        public CustomWidgets.TextviewPrimary Title { get; private set; }

        public CustomWidgets.TextviewPrimary Message { get; private set; }

        public ImageView ImageView { get; private set; }
        public LinearLayout LinearLayout { get; set; }
        public RelativeLayout LinearLayoutTop { get; set; }
        public LinearLayout LinearLayoutBottom { get; set; }

        public GuestModalCarouselLayoutThreeViewHolder(View itemView) : base(itemView)
        {
            LinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.container);
            LinearLayoutTop = itemView.FindViewById<RelativeLayout>(Resource.Id.contentTop);
            LinearLayoutBottom = itemView.FindViewById<LinearLayout>(Resource.Id.contentBottom);
            Title = itemView.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.txt_title);
            Message = itemView.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.txt_message);
            ImageView = itemView.FindViewById<ImageView>(Resource.Id.imgView);
        }
    }

    /// <summary>
    /// Like layout three, this holder expects contentTop to be a RelativeLayout.
    /// </summary>
    public class GuestModalCarouselLayoutTwoViewHolder : RecyclerView.ViewHolder
    {
        public CustomWidgets.TextviewPrimary Title { get; private set; }

        public CustomWidgets.TextviewPrimary Message { get; private set; }

        public ImageView ImageView { get; private set; }
        public LinearLayout LinearLayout { get; set; }
        public RelativeLayout LinearLayoutTop { get; set; }
        public LinearLayout LinearLayoutBottom { get; set; }

        public GuestModalCarouselLayoutTwoViewHolder(View itemView) : base(itemView)
        {
            LinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.container);
            LinearLayoutTop = itemView.FindViewById<RelativeLayout>(Resource.Id.contentTop);
            LinearLayoutBottom = itemView.FindViewById<LinearLayout>(Resource.Id.contentBottom);
            Title = itemView.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.txt_title);
            Message = itemView.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.txt_message);
            ImageView = itemView.FindViewById<ImageView>(Resource.Id.imgView);
        }
    }
    
}
