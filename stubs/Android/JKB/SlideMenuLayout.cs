// Stand-in for the JKB.SlideMenu binding: a layout with a left slide-out menu (its first child when it has more
// than one) over the content; the menu is on screen only while open.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace JKB.SlideMenu
{
    public class SlideMenuLayout : ViewGroup
    {
        public SlideMenuLayout(Context context) : base(context) { }

        public SlideMenuLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected SlideMenuLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool IsLeftSlideOpen { get; private set; }

        public void OpenLeftSlide() => IsLeftSlideOpen = true;

        public void CloseLeftSlide() => IsLeftSlideOpen = false;

        internal override bool ShowsChild(View child) => ChildCount < 2 || child != GetChildAt(0) || IsLeftSlideOpen;
    }
}
