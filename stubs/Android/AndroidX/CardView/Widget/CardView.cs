// Stand-in for AndroidX CardView: a FrameLayout with card settings.
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }

        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public CardView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        protected CardView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Only stored; unlike AndroidX, setting it does not change how the card is drawn.
        /// </summary>
        public Android.Content.Res.ColorStateList CardBackgroundColor { get; set; }
    }
}
