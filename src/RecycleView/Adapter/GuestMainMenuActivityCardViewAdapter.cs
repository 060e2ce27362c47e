using System.Collections.Generic;
using SelveTor.Droid.Interface;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// The guest home's cards (track, redelivery, stamps), drawn as the home screen's cards.
    /// </summary>
    public class GuestMainMenuActivityCardViewAdapter : MainMenuActivityCardViewAdapter
    {
        public GuestMainMenuActivityCardViewAdapter(IEnumerable<HomeCard> cards, IGenericListAdapter iGenericListAdapter) : base(cards, iGenericListAdapter)
        {
        }
    }
}
