/*
 * Adapter for the preview carousel that picks one of four slide layouts by comparing each slide's
 * Title with known string resources. The chosen layout resource id doubles as the view type.
 * OnCreateViewHolder maps that id back to a holder and an inflated layout, and OnBindViewHolder
 * fills the holder with the slide's title, HTML message, image and colours. Layouts three and four
 * share the same holder class, so they bind through the same branch.
 */
using System.Collections.Generic;
using Android.Text;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneySendAnItem
{
    class SendAnItemPreviewAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Kept for its ApplicationContext, which FontHelper.SetStyle receives when binding.
        /// </summary>
        private SendAnItemPreviewActivity activity;
        /// <summary>
        /// The same list instance the activity passed in, not a copy; ItemCount and both position
        /// lookups read it.
        /// </summary>
        private List<OnboardingModel> carouselData;

        public SendAnItemPreviewAdapter(List<OnboardingModel> carouselData, SendAnItemPreviewActivity activity)
        {
            this.carouselData = carouselData;
            this.activity = activity;
        }

        public override int GetItemViewType(int position)
        {
            // The modulo maps position into the list; because ItemCount equals the list size, it
            // normally leaves position unchanged, for example 2 % 4 = 2.
            int calculatedPosition = position % carouselData.Count;

            // C# keeps the sign of the dividend, so a negative position such as -1 % 4 = -1 lands
            // here; the event is logged and layout one is used instead.
            if (calculatedPosition < 0 || calculatedPosition >= carouselData.Count)
            {
                SentryAnalyticsHelper.TrackEvent(GetType(), "'pos' is out of range of 'carouselData' list.");
                return Resource.Layout.include_carousel_layout_one;
            }

            // Matching is by exact title text, so a slide whose title equals none of the three
            // strings falls through to layout four.
            if (carouselData[calculatedPosition].Title == StringResource.arrange_a_collection_from_)
            {
                return Resource.Layout.include_carousel_layout_two;
            }
            else if (carouselData[calculatedPosition].Title == StringResource.add_proof_of_posting)
            {
                return Resource.Layout.include_carousel_layout_one;
            }
            else if (carouselData[calculatedPosition].Title == StringResource.or_print_yourself_)
            {
                return Resource.Layout.include_carousel_layout_three;
            }
            else
            {
                return Resource.Layout.include_carousel_layout_four;
            }
        }

        /// <summary>
        /// ItemCount is the plain list size with no extra wraparound items, so the modulo steps
        /// never wrap a valid position.
        /// </summary>
        public override int ItemCount => carouselData.Count;

        /// <summary>
        /// viewType is a layout resource id from GetItemViewType; any value other than layouts two,
        /// one and four inflates layout three.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
        {
            if (viewType == Resource.Layout.include_carousel_layout_two)
            {
                return new SendAnItemPreviewLayoutTwoViewHolder(Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.include_carousel_layout_two, parent, false));
            }
            else if (viewType == Resource.Layout.include_carousel_layout_one)
            {
                return new SendAnItemPreviewLayoutOneViewHolder(Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.include_carousel_layout_one, parent, false));
            }

            else if (viewType == Resource.Layout.include_carousel_layout_four)
            {
                // Layout four is inflated into the third holder type, so the same code as layout
                // three binds it.
                return new SendAnItemPreviewLayoutThreeViewHolder(Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.include_carousel_layout_four, parent, false));
            }
            else
            {
                return new SendAnItemPreviewLayoutThreeViewHolder(Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.include_carousel_layout_three, parent, false));
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Uses the same modulo as GetItemViewType, so the item bound here is the one whose
            // title chose the layout.
            int calculatedPosition = position % carouselData.Count;
            var bindItem = carouselData[calculatedPosition];

            if (holder is SendAnItemPreviewLayoutTwoViewHolder sendAnItemPreviewLayoutTwoViewHolder)
            {
                // Layout two gets a right-aligned title and FitEnd image scaling; the layout one
                // branch sets no scale type.
                FontHelper.SetStyle(activity.ApplicationContext, sendAnItemPreviewLayoutTwoViewHolder.Title, bindItem.Title,
                    FontSizeType.Size30,
                    FontFaceType.Demibold,
                    ColorHelper.WarmRedHexB70D12);

                sendAnItemPreviewLayoutTwoViewHolder.Title.Gravity = Android.Views.GravityFlags.Right;

                FontHelper.SetStyle(activity.ApplicationContext, sendAnItemPreviewLayoutTwoViewHolder.Message, bindItem.Message,
                    FontSizeType.Size16,
                    FontFaceType.Regular,
                    ColorHelper.WhiteHexFFFFFF);

                // Assigned after SetStyle so that the displayed text is the HTML-parsed form of
                // Message, and tags in it render instead of showing as raw text.
                sendAnItemPreviewLayoutTwoViewHolder.Message.TextFormatted = Html.FromHtml(bindItem.Message, FromHtmlOptions.ModeLegacy);

                sendAnItemPreviewLayoutTwoViewHolder.ImageView.SetImageResource(bindItem.Image);
                sendAnItemPreviewLayoutTwoViewHolder.ImageView.SetScaleType(Android.Widget.ImageView.ScaleType.FitEnd);
                // The top section takes the slide's own background colour, while the bottom
                // section is the same red on every slide.
                sendAnItemPreviewLayoutTwoViewHolder.LinearLayoutTop.SetBackgroundColor(bindItem.BackgroundColor);
                sendAnItemPreviewLayoutTwoViewHolder.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
            }
            else if (holder is SendAnItemPreviewLayoutOneViewHolder sendAnItemPreviewLayoutOneViewHolder)
            {
                FontHelper.SetStyle(activity.ApplicationContext, sendAnItemPreviewLayoutOneViewHolder.Title, bindItem.Title,
                    FontSizeType.Size30,
                    FontFaceType.Demibold,
                    ColorHelper.WarmRedHexB70D12);

                FontHelper.SetStyle(activity.ApplicationContext, sendAnItemPreviewLayoutOneViewHolder.Message, bindItem.Message,
                   FontSizeType.Size16,
                   FontFaceType.Regular,
                   ColorHelper.WhiteHexFFFFFF);

                sendAnItemPreviewLayoutOneViewHolder.Message.TextFormatted = Html.FromHtml(bindItem.Message, FromHtmlOptions.ModeLegacy);

                sendAnItemPreviewLayoutOneViewHolder.ImageView.SetImageResource(bindItem.Image);
                sendAnItemPreviewLayoutOneViewHolder.LinearLayoutTop.SetBackgroundColor(bindItem.BackgroundColor);
                sendAnItemPreviewLayoutOneViewHolder.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
            }
            else if (holder is SendAnItemPreviewLayoutThreeViewHolder sendAnItemPreviewLayoutThreeViewHolder)
            {
                FontHelper.SetStyle(activity.ApplicationContext, sendAnItemPreviewLayoutThreeViewHolder.Title, bindItem.Title,
                    FontSizeType.Size30,
                    FontFaceType.Demibold,
                    ColorHelper.WarmRedHexB70D12);

                FontHelper.SetStyle(activity.ApplicationContext, sendAnItemPreviewLayoutThreeViewHolder.Message, bindItem.Message,
                    FontSizeType.Size16,
                    FontFaceType.Regular,
                    ColorHelper.WhiteHexFFFFFF);

                sendAnItemPreviewLayoutThreeViewHolder.Message.TextFormatted = Html.FromHtml(bindItem.Message, FromHtmlOptions.ModeLegacy);

                sendAnItemPreviewLayoutThreeViewHolder.ImageView.SetImageResource(bindItem.Image);
                // Layouts three and four both reach this branch, so both get FitEnd scaling.
                sendAnItemPreviewLayoutThreeViewHolder.ImageView.SetScaleType(Android.Widget.ImageView.ScaleType.FitEnd);
                sendAnItemPreviewLayoutThreeViewHolder.LinearLayoutTop.SetBackgroundColor(bindItem.BackgroundColor);
                sendAnItemPreviewLayoutThreeViewHolder.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
            }
        }
    }
}
