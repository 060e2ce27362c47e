/*
 * Holds the display state for one home-menu card on top of the Card base; IsVisible starts true,
 * so a card shows unless it is hidden.
 */
using Library.SelveTor.Shared.Models;

namespace SelveTor.Droid.RecycleView.Adapter
{
    public class HomeCard : Card
    {
        public string Title { get; set; }
        public int CardIconId { get; set; }
        public bool Highlighted { get; set; }
        public int Notifications { get; set; }
        public bool IsStampsCard { get; set; }
        public bool IsRedelivery { get; set; }
        public bool IsVisible { get; set; } = true;
    }
}
