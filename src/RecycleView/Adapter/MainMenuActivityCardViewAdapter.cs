/*
 * Shows the home menu's cards, each a HomeCard, as rows that all use one card layout.
 * OnCreateViewHolder builds the holder and wires its click once. OnBindViewHolder sets the text,
 * icon, notification pill, arrows, margins and whether the row takes any space. Update replaces
 * the card sequence and redraws every row, and a click reports the row's current position to the
 * optional IGenericListAdapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.Platform;
using SelveTor.Droid.Base;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Interface;
using SelveTor.Droid.RecycleView.ViewHolder;
using AndroidX.RecyclerView.Widget;

namespace SelveTor.Droid.RecycleView.Adapter
{
    public class MainMenuActivityCardViewAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Read with Count() and ElementAt(), which walk the sequence on each call when it is not
        /// an indexable collection.
        /// </summary>
        private IEnumerable<HomeCard> _cards;
        private readonly IGenericListAdapter iGenericListAdapter;
        
        public MainMenuActivityCardViewAdapter(IEnumerable<HomeCard> cards, IGenericListAdapter iGenericListAdapter = null)
        {
            _cards = cards;
            this.iGenericListAdapter = iGenericListAdapter;
        }
        
        public void Update(IEnumerable<HomeCard> cards)
        {
            _cards = cards;
            NotifyDataSetChanged();
        }

        public override int ItemCount => _cards.Count();

        /// <summary>
        /// viewType is ignored: every row uses the third-card layout.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.main_menu_activity_third_card_layout, parent, false);
            var holder = new MainMenuActivityCardLayoutThree(view);
            holder.fl_innershadow.viewBelow = holder.card_container;
            // The handler is attached once per holder and reads BindingAdapterPosition when
            // tapped, so a recycled holder reports its current row. That value is -1 (NO_POSITION)
            // if the row is no longer bound, and nothing happens when no listener was given.
            holder.card_container.Click += (s, e) =>
            {
                iGenericListAdapter?.RowClicked(holder.BindingAdapterPosition, null);
            };

            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is MainMenuCardViewHolder cardHolder)
            {
                HomeCard cardItem = _cards.ElementAt(position);

                cardHolder.Title.Text = cardItem.Title;
                Application.Context.SetStyle(cardHolder.Description, cardItem.Description, Library.SelveTor.Portable.Enums.FontSizeType.Font14, Library.SelveTor.Portable.Enums.FontFaceType.Regular, Library.SelveTor.Shared.Helper.ColorHelper.RMGreyHex333333, null, false);
                // SetStyle has just set the description text, so an empty description collapses
                // the view.
                cardHolder.Description.Visibility = cardHolder.Description.Text == string.Empty
                    ? ViewStates.Gone
                    : ViewStates.Visible;

                cardHolder.card_container.SetClipToOutline(true);
                cardHolder?.ItemView.FindViewById<LinearLayout>(Resource.Id.arrow).SetClipToOutline(true);

                // An icon id above zero is shown, with the redelivery card's icon tinted red; zero
                // or a negative id hides the icon.
                if (cardItem.CardIconId > 0)
                {
                    if (cardItem.Title == Library.SelveTor.Portable.SharedResources.StringResource.redelivery)
                    {
                        cardHolder.CardIcon.SetImageResource(cardItem.CardIconId, Library.SelveTor.Shared.Helper.ColorHelper.RedHexD40918);
                    }
                    else
                    {
                        cardHolder.CardIcon.SetImageResource(cardItem.CardIconId);
                    }
                }
                else
                {
                    cardHolder.CardIcon.Visibility = ViewStates.Gone;
                }

                FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(
                       ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

                // Unhighlighted cards span the full width and pad the icon 19 pixels from the
                // left; highlighted cards instead shift the whole container 19 pixels right.
                if (!cardItem.Highlighted)
                {
                    layoutParams.SetMargins(0, 0, 0, 0);
                    cardHolder.CardIcon.SetPadding(19, 0, 0, 0);
                }
                else
                {
                    layoutParams.SetMargins(19, 0, 0, 0);
                }

                cardHolder.Card.CardBackgroundColor = ColorStateList.ValueOf(BaseActivity.GetAccentColour());
                cardHolder.card_container.LayoutParameters = layoutParams;
                
                Application.Context.SetStyle(cardHolder.NotificationCount, string.Empty, Library.SelveTor.Portable.Enums.FontSizeType.Font16, Library.SelveTor.Portable.Enums.FontFaceType.Regular, Library.SelveTor.Shared.Helper.ColorHelper.WhiteHexFFFFFF, null, false);

                // A count of zero or less hides the pill; otherwise the pill shows the count
                // followed directly by the _new string, so 3 gives "3" plus that text.
                if (cardItem.Notifications <= 0)
                {
                    cardHolder.ll_notification.Visibility = ViewStates.Gone;
                }
                else
                {
                    cardHolder.ll_notification.Visibility = ViewStates.Visible;
                    cardHolder.NotificationCount.Text = $"{cardItem.Notifications}{Library.SelveTor.Portable.SharedResources.StringResource._new}";

                    if (cardHolder.ll_notification.Background is GradientDrawable gd)
                    {
                        // The pill's height may still be 0 before layout, so the radius is
                        // computed in an action posted to run later on the UI thread. A
                        // 40-pixel-high pill gets a 20-pixel radius, which rounds its ends fully.
                        cardHolder.ItemView.Post(() =>
                        {
                            gd.SetCornerRadius(cardHolder.ll_notification.Height / 2f);
                        });
                    }
                }

                // Redelivery cards swap the large arrow for the small one and hide the
                // notification pill, even when a count was shown above.
                if (cardItem.IsRedelivery)
                {
                    cardHolder.SmallBlackArrow.Visibility = ViewStates.Visible;
                    cardHolder.ll_notification.Visibility = ViewStates.Gone;
                    cardHolder.Arrow.Visibility = ViewStates.Gone;
                }
                else
                {
                    cardHolder.Arrow.Visibility = ViewStates.Visible;
                    cardHolder.SmallBlackArrow.Visibility = ViewStates.Gone;
                }

                var minHeight = (int)ResourcesHelper.GetDimension(Application.Context, Resource.Dimension.app_card_min_height);
                holder?.ItemView?.SetMinimumHeight(minHeight);

                // Hidden cards keep their position but get a 0 by 0 size, so they take no space;
                // visible cards get full width, content height and a bottom gutter. These params
                // are set on every bind because a recycled holder may have been hidden before.
                if (!cardItem.IsVisible)
                {
                    holder.ItemView.Visibility = ViewStates.Gone;
                    holder.ItemView.LayoutParameters = new RecyclerView.LayoutParams(0, 0);
                }
                else
                {
                    holder.ItemView.Visibility = ViewStates.Visible;
                    var recyclerViewLayoutParams = new RecyclerView.LayoutParams(
                        ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

					var cardMargin = (int)ResourcesHelper.GetDimension(Application.Context, Resource.Dimension.app_gutter);
					recyclerViewLayoutParams.BottomMargin = cardMargin;
					holder.ItemView.LayoutParameters = recyclerViewLayoutParams;
                }
            }
        }
    }
}
