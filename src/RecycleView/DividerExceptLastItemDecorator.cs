/*
 * Paints a divider drawable along the bottom edge of each visible row except the last one on
 * screen, spanning the list's width minus its left and right padding. The divider is as tall as
 * its intrinsic height. With a null drawable nothing is drawn.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.RecyclerView.Widget;

namespace SelveTor.Droid.RecycleView
{
    /// <summary>
    /// Draws the divider under every row but the last.
    /// </summary>
    public class DividerExceptLastItemDecorator : RecyclerView.ItemDecoration
    {
        private readonly Drawable divider;

        public DividerExceptLastItemDecorator(Drawable divider)
        {
            this.divider = divider;
        }

        public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            if (divider == null)
            {
                return;
            }
            // Counts visible children, not adapter items, so "last" means the last row on screen.
            // With 3 children, lines go under children 0 and 1; with 1 or 0 children the loop
            // doesn't run.
            for (var i = 0; i < parent.ChildCount - 1; i++)
            {
                var child = parent.GetChildAt(i);
                var top = child.Bottom;
                divider.SetBounds(parent.PaddingLeft, top, parent.Width - parent.PaddingRight, top + divider.IntrinsicHeight);
                divider.Draw(c);
            }
        }
    }
}
