using System;
using Android.Graphics;

namespace SelveTor.Droid.RecycleView.Helper
{
    /// <summary>
    /// A button revealed under a list row swiped to the left; its action gets the row's position.
    /// </summary>
    public class SwipeActionButton
    {
        public string Text { get; }
        public int ImageResourceId { get; }
        public Color Color { get; }
        public Action<int> OnClick { get; }

        public SwipeActionButton(string text, int imageResourceId, Color color, Action<int> onClick)
        {
            Text = text;
            ImageResourceId = imageResourceId;
            Color = color;
            OnClick = onClick;
        }
    }
}
