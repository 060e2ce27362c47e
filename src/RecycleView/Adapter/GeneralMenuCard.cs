using System;
using Android.Graphics;
using Library.SelveTor.Shared.Models;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// A card of a journey's menu (send, redelivery): icon on a coloured tile, title, description;
    /// tapping it runs Action.
    /// </summary>
    public class GeneralMenuCard : Card
    {
        public string Title { get; set; }
        public Action Action { get; set; }
        public Color Color { get; set; }
        public int CardViewImage { get; set; }
        public bool IsVisible { get; set; } = true;
    }
}
