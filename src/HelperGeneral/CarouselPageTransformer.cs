using Android.Views;
using AndroidX.ViewPager2.Widget;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Pulls the pages beside the current one in, so the edges of the next and previous cards peek
    /// into view: each page moves by twice its offset plus the margin per page away.
    /// </summary>
    public class CarouselPageTransformer : Java.Lang.Object, ViewPager2.IPageTransformer
    {
        private readonly int marginDimensionId;
        private readonly int offsetDimensionId;

        public CarouselPageTransformer(int marginDimensionId, int offsetDimensionId)
        {
            this.marginDimensionId = marginDimensionId;
            this.offsetDimensionId = offsetDimensionId;
        }

        public void TransformPage(View page, float position)
        {
            float margin = page.Context.GetDimension(marginDimensionId);
            float offset = page.Context.GetDimension(offsetDimensionId);
            page.TranslationX = position * -(2 * offset + margin);
        }
    }
}
