// Stand-in for AndroidX AppCompat's widgets as layouts name them.
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }

        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// The defStyleAttr argument is dropped here.
        /// </summary>
        public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        protected AppCompatTextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
