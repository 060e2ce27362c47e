/*
 * Assigns a click action to each carousel advert by its kind, so the view that shows the cards
 * only has to invoke card.Action. Journey adverts get an in-app journey action built for the
 * footer view type given at construction. Promotion-set adverts open a bottom sheet of promotions.
 * Plain link adverts open the URL and record an analytics event.
 */
using System;
using System.Collections.Generic;
using Android.App;
using AndroidX.AppCompat.App;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService.AppConfig;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Promotions;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.JourneyD2DPromotions;

namespace SelveTor.Droid.HelperGeneral
{
    public class AdvertCardActionAdapter
    {
        private readonly Activity context;
        private readonly FooterViewType viewType;

        public AdvertCardActionAdapter(Activity context, FooterViewType thisViewType)
        {
            this.context = context;
            this.viewType = thisViewType;
        }

        /// <summary>
        /// Changes the cards in place and returns the same list. The checks run in order, so a
        /// Journey advert never gets the promotion or link action even if it has those fields. A
        /// card that matches none of the three keeps whatever Action it already had. Each lambda
        /// captures its own card, because the foreach variable is new on each pass.
        /// </summary>
        public List<Advert> Adapt(List<Advert> cards)
        {
            foreach (Advert card in cards)
            {
                if (card.AdvertType == AdvertType.Journey)
                {
                    card.Action = InternalJourneyLink.CreateInternalJourneyAction(context, viewType,
                        card.JourneyType, string.Empty);
                }
                else if (card.PromotionSetId.HasValue)
                {
                    card.Action = () =>
                    {
                        // The promotions are looked up when the card is tapped, not when the list
                        // is adapted. If none are found for the set, the tap does nothing.
                        var promotions = PromotionCardManager.Instance.GetPromotionsBySetID(card.PromotionSetId.Value);
                        if (promotions is null)
                            return;
                        var bottomSheetDialogFragment =
                            new D2DPromotionBottomSheetFragment(promotions);
                        // The activity passed to the constructor must be an AppCompatActivity; any
                        // other Activity makes this cast throw at tap time.
                        bottomSheetDialogFragment.Show(((AppCompatActivity)context).SupportFragmentManager,
                            "D2DPromotionBottomSheetFragment");
                    };
                }
                else if (!string.IsNullOrEmpty(card.Link))
                {
                    card.Action = () =>
                    {
                        LinkHelper.OpenUrl(context, card.Link);
                        // Line breaks are flattened for the event label: each carriage return
                        // becomes a space and each line feed is dropped, so Big, CR, LF, Sale
                        // becomes "Big Sale".
                        TealiumHelper.TrackEvent(context.Application,
                            TealiumViewType.Home.CarouselClickEvent(card.Text.Replace("\r", " ").Replace("\n", string.Empty), card.Link));
                    };
                }
            }

            return cards;
        }
    }
}
