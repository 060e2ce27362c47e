using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Spaces the carousel's cards: the dimension is kept free on both sides of each card.
    /// </summary>
    public class CarouselItemDecorator : RecyclerView.ItemDecoration
    {
        private readonly int dimensionId;

        public CarouselItemDecorator(int dimensionId)
        {
            this.dimensionId = dimensionId;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            int offset = (int)parent.Context.GetDimension(dimensionId);
            outRect.Left = offset;
            outRect.Right = offset;
        }
    }
}
