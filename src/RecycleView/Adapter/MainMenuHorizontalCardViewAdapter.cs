/*
 * Shows advert cards in a horizontal list: OnCreateViewHolder inflates a card and gives its holder
 * OnClick, and OnBindViewHolder fills colours, image, link icon and badge from the Advert at that
 * position. Each colour is first set to a default and then overridden from the advert, so a
 * recycled card does not keep the previous advert's colour when the new value is missing or cannot
 * be parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using FFImageLoading;
using FFImageLoading.Work;
using Library.SelveTor.Portable.Models.WebService.AppConfig;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.ViewHolder;

namespace SelveTor.Droid.RecycleView.Adapter
{
    public class MainMenuHorizontalCardViewAdapter : RecyclerView.Adapter
    {
        private List<Advert> _cards;

        public MainMenuHorizontalCardViewAdapter(List<Advert> cards)
        {
            _cards = cards;
        }

        /// <summary>
        /// The modulo maps a position onto the list, so with 3 cards position 4 gives index 1;
        /// positions below ItemCount pass through unchanged. A card without an Action does nothing
        /// when tapped.
        /// </summary>
        private void OnClick(int position)
        {
            int index = position % _cards.Count();
            var card = _cards.ElementAt(index);
            card.Action?.Invoke();
        }

        public override int ItemCount => _cards.Count();

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_main_menu_card, parent, false);
            return new MainMenuActivityCardLayoutOne(view, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is CardViewHolder cardView)
            {
                int index = position % _cards.Count();

                var card = _cards.ElementAt(index);
                cardView.Title.SetTextColor(ColorHelper.WhiteHexFFFFFF);
                cardView.Title.Text = card.Text;
                
                cardView.Title.SetLineSpacing(0, 1.2f);

                cardView.LayoutTop.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

                // Replacing the "0xff" prefix with "#" turns "0xff112233" into "#112233", a form
                // Color.ParseColor accepts; if parsing fails, the failure is reported and the
                // white set above stays.
                var foregroundColor = card.ForegroundColor?.Replace("0xff", "#", StringComparison.OrdinalIgnoreCase).Trim();
                if (!string.IsNullOrWhiteSpace(foregroundColor))
                {
                    try
                    {
                        cardView.LayoutTop.SetBackgroundColor(Color.ParseColor(foregroundColor));
                    }
                    catch (Exception e)
                    {
                        SentryAnalyticsHelper.TrackException(GetType(), e, nameof(OnBindViewHolder));
                    }
                }


                // A bundled drawable is used only for an offline card with a resource name and no
                // bytes, and the downloaded bytes only for an online card that has them; every
                // other case gets ic_do_more_online.
                if (!string.IsNullOrWhiteSpace(card.ImageResourceName) && card.ImageBytes == null && !card.IsOnline)
                {
                    int drawResourceId;

                    try
                    {
                        // The name gets an "ic_" prefix, so "wallet" is looked up as ic_wallet;
                        // the catch falls back to the default drawable if the lookup throws.
                        drawResourceId = GetResourceId("ic_" + card.ImageResourceName);
                    }
                    catch (Exception)
                    {
                        drawResourceId = Resource.Drawable.ic_do_more_online;
                    }

                    cardView.IvTop.SetImageResource(drawResourceId);
                }
				else if(card.ImageBytes != null && card.IsOnline)
				{
                    var icon = ConvertionHelper.ConvertByteArrayToBitmapScaledByFactor(card.ImageBytes, 1.0f);
                    cardView.IvTop.SetImageBitmap(icon);
                    // FitCenter shows the whole image, while CenterCrop fills the area and trims
                    // the overflow.
                    cardView.IvTop.SetScaleType(card.ImageScaleAspectFit ? ImageView.ScaleType.FitCenter : ImageView.ScaleType.CenterCrop);
				}

                else
                {
                    cardView.IvTop.SetImageResource(Resource.Drawable.ic_do_more_online);
                }
                if(card.AdvertType == AdvertType.WebView)
				{
                    cardView.ExternalLinkIcon.Visibility = ViewStates.Visible;
				}
				else
				{
                    // Invisible, unlike Gone, keeps the icon's space in the layout.
                    cardView.ExternalLinkIcon.Visibility = ViewStates.Invisible;
                }

                cardView.LayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
                var gradientColor = card.GradientColor?.Replace("0xff", "#", StringComparison.OrdinalIgnoreCase);
                if (!string.IsNullOrWhiteSpace(gradientColor))
                {
                    try
                    {
                        cardView.LayoutBottom.SetBackgroundColor(Color.ParseColor(gradientColor));
                    }
                    catch (Exception e)
                    {
                        SentryAnalyticsHelper.TrackException(GetType(), e, nameof(OnBindViewHolder));
                    }
                }

                // The badge depends on the title matching a shared string resource, ignoring case;
                // the return only skips hiding it.
                if(string.Equals(cardView.Title.Text, Library.SelveTor.Portable.SharedResources.StringResource.taking_steps_to_zero, 
                    StringComparison.OrdinalIgnoreCase))
                {
                    cardView.IvGreenCredentials.Visibility = ViewStates.Visible;
                    return;
                }
                cardView.IvGreenCredentials.Visibility = ViewStates.Gone;

            }
        }

        private int GetResourceId(string sourceName)
        {
            // GetField finds the generated drawable constant by name, and GetValue(null) reads it
            // because it is static; an unknown name gives null and falls back to
            // ic_do_more_online.
            var resIdField = typeof(_Microsoft.Android.Resource.Designer.ResourceConstant.Drawable)?.GetField(sourceName);

            return (int)(resIdField?.GetValue(null) ?? Resource.Drawable.ic_do_more_online);
        }

        public void UpdateList(List<Advert> cards)
        {
            _cards = cards;
            NotifyDataSetChanged();
        }
    }
}
