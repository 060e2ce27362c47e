/*
 * Shows a list of menu cards, each with a title, a description, a coloured icon panel and an
 * image. Tapping a card runs its action. Cards marked invisible are kept in the list but shrunk to
 * zero size, so positions still match the card collection. Image padding and scaling are chosen by
 * matching the card title against known resource strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Widget;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.Accessibility;
using Android.Views.Accessibility;
using Android.Views;
using SelveTor.Droid.RecycleView.ViewHolder;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperUI;
using Library.SelveTor.Portable.SharedResources;
using Android.Animation;
using SelveTor.Droid.InnerShadow;
using AndroidX.RecyclerView.Widget;

namespace SelveTor.Droid.RecycleView.Adapter
{
    class GeneralMenuActivityCardViewAdapter : global::AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        /// <summary>
        /// Any enumerable is accepted. Count and ElementAt run on every ItemCount, bind and click,
        /// and a List is read by index through LINQ's fast paths.
        /// </summary>
        private IEnumerable<GeneralMenuCard> cards;

        public GeneralMenuActivityCardViewAdapter(IEnumerable<GeneralMenuCard> cards) : base()
        {
            this.cards = cards;
        }

        /// <summary>
        /// Replaces the whole collection and rebinds every row; there are no item-level change
        /// notifications.
        /// </summary>
        public void Update(List<GeneralMenuCard> menuModels)
        {
            cards = menuModels;
            NotifyDataSetChanged();
        }

        public override int ItemCount => cards.Count();

        public override global::AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {

            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_main_card_layout, parent, false);
            // The holder reports the clicked position back through OnClick, which looks up the
            // card again at that time.
            var viewHolder = new GeneralMenuCardViewHolder(itemView, OnClick);

            // The inner-shadow frame is linked to the card layout once per holder, at creation.
            viewHolder.fl_innershadow.viewBelow = viewHolder.ll_card;

            return viewHolder;
        }

        public override void OnBindViewHolder(global::AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            GeneralMenuCardViewHolder vHolder = holder as GeneralMenuCardViewHolder;
            if (vHolder != null)
            {
                var card = cards.ElementAt(position);

                // A hidden card stays in the adapter but is set to Gone with 0x0 layout params, so
                // it takes up no space.
                if (card.IsVisible == false)
                {
                    holder.ItemView.Visibility = ViewStates.Gone;
                    holder.ItemView.LayoutParameters = new global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams(0, 0);
                    return;
                }
                else
                {
                    // Layout params are reset on every visible bind, because a recycled holder may
                    // still have the 0x0 params from a hidden card.
                    holder.ItemView.Visibility = ViewStates.Visible;
                    holder.ItemView.LayoutParameters = new global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams(global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams.MatchParent, global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams.WrapContent);
                }

                // Clipping makes the card's children follow the card's outline shape.
                vHolder.ll_card.ClipToOutline = true;

                vHolder.tv_title.Text = card.Title;
                vHolder.tv_subtitle.Text = card.Description;

                vHolder.tv_title.RemoveBasicStyle();
                vHolder.tv_subtitle.RemoveBasicStyle();

                vHolder.ll_icon.SetBackgroundColor(card.Color);
                vHolder.iv_icon.SetImageResource(card.CardViewImage);

                SetImageConfig(vHolder, card.Title);
            }
        }

        /// <summary>
        /// A card with a null action is tappable but does nothing.
        /// </summary>
        private void OnClick(int position)
        {
            var card = cards.ElementAt(position);
            card.Action?.Invoke();
        }

        private void SetImageConfig(GeneralMenuCardViewHolder cardHolder, string title)
        {

            // Titles are compared against localised resource strings. Padding is given in pixels
            // in the order left, top, right, bottom. A title matching no branch leaves the icon's
            // current padding and scale type unchanged.
            if (title == StringResource.return_an_item)
            {
                cardHolder.iv_icon.SetPadding(20, 0, 0, 20);
                cardHolder.iv_icon.SetScaleType(ImageView.ScaleType.FitEnd);
            }
            else if (title == StringResource.find_services_near_you)
            {
                cardHolder.iv_icon.SetPadding(20, 0, 20, 0);
                cardHolder.iv_icon.SetScaleType(ImageView.ScaleType.CenterCrop);
            }
            else if (title == StringResource.find_a_postcode_or_address)
            {
                cardHolder.iv_icon.SetPadding(0, 20, 0, 20);
                cardHolder.iv_icon.SetScaleType(ImageView.ScaleType.FitEnd);
            }
            else if (title == StringResource.book_a_redelivery ||
                title == StringResource.redelivery_history ||
                title == StringResource.ar_special_stamps)
            {
                cardHolder.iv_icon.SetScaleType(ImageView.ScaleType.FitXy);
            }
            else if (title == StringResource.counterfeit_stamp_scanner)
            {
                cardHolder.iv_icon.SetPadding(20, 35, 20, 30);
                cardHolder.iv_icon.SetScaleType(ImageView.ScaleType.FitCenter);
            }
        }
    }
}
