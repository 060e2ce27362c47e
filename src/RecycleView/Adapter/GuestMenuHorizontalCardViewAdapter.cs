/*
 * Shows onboarding models as home carousel cards and passes a tap to the guest menu as the card's
 * position and title. The holder is given a callback that takes a position, and this adapter
 * checks that position against the card list before reporting.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Interface;
using SelveTor.Droid.RecycleView.ViewHolder;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// The guest home carousel: a card per feature in its colours; a tap opens the guest modal on
    /// that feature's page.
    /// </summary>
    public class GuestMenuHorizontalCardViewAdapter : RecyclerView.Adapter
    {
        private readonly List<OnboardingModel> cards;
        private readonly Context context;
        private readonly IGuestMainMenu guestMainMenu;

        public GuestMenuHorizontalCardViewAdapter(List<OnboardingModel> cards, Context context, IGuestMainMenu guestMainMenu)
        {
            this.cards = cards;
            this.context = context;
            this.guestMainMenu = guestMainMenu;
        }

        public override int ItemCount => cards.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_main_menu_card, parent, false);
            // The position the holder passes is checked here; a negative or out-of-range value
            // does nothing.
            return new CarouselViewHolder(view, position =>
            {
                if (position >= 0 && position < cards.Count)
                {
                    guestMainMenu?.RowClicked(position, cards[position].Title);
                }
            });
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Binding only happens for CardViewHolder holders; holders of any other type are left
            // as they are.
            if (holder is CardViewHolder cardView)
            {
                var card = cards[position];
                context.SetStyle(cardView.Title, card.Title, FontSizeType.Font16, FontFaceType.Medium, card.TextColor);
                // Both halves of the card take the model's background colour, and the title uses
                // the model's text colour.
                cardView.LayoutTop.SetBackgroundColor(card.BackgroundColor);
                cardView.LayoutBottom.SetBackgroundColor(card.BackgroundColor);
                cardView.IvTop.SetImageResource(card.Image);
                // Invisible keeps the link icon's space in the layout, while Gone removes the
                // credentials icon entirely.
                cardView.ExternalLinkIcon.Visibility = ViewStates.Invisible;
                cardView.IvGreenCredentials.Visibility = ViewStates.Gone;
            }
        }
    }
}
