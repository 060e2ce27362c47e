// Stand-in for AndroidX ViewPager2: pages are the rows of an inner RecyclerView (child 0); only the current page
// is on screen. Changing the current item, by code or by the device's swipe, raises the page callbacks.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace AndroidX.ViewPager2.Widget
{
    public sealed class ViewPager2 : ViewGroup
    {
        public const int OrientationHorizontal = 0;
        public const int OrientationVertical = 1;
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        private readonly RecyclerView.Widget.RecyclerView inner;
        private readonly List<OnPageChangeCallback> callbacks = new();
        private IPageTransformer transformer;
        private int current;

        public ViewPager2(Context context) : this(context, null) { }

        public ViewPager2(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            inner = new RecyclerView.Widget.RecyclerView(context);
            inner.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
            inner.Scrolled += InnerScrolled;
            inner.Shows = v => v == CurrentPage;
            AddView(inner);
        }

        public RecyclerView.Widget.RecyclerView.Adapter Adapter
        {
            get => inner.GetAdapter();
            set
            {
                inner.SetAdapter(value);
                // The current item is kept, clamped to the new count. AndroidX resets it to 0
                // unless it is restoring saved state.
                current = Math.Max(0, Math.Min(current, ItemCount - 1));
                if (ItemCount > 0)
                {
                    StandIn.MainLoop.Post(() => Dispatch(current, false));
                }
            }
        }

        private int ItemCount => inner.GetAdapter()?.ItemCount ?? 0;

        /// <summary>
        /// Setting this leaves the inner list horizontal. AndroidX also changes the inner layout
        /// manager's orientation.
        /// </summary>
        public int Orientation { get; set; }

        /// <summary>
        /// Any value is taken here. AndroidX throws IllegalArgumentException for values below 1
        /// other than -1.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = -1;

        public bool UserInputEnabled { get; set; } = true;

        public int CurrentItem
        {
            get => current;
            set => SetCurrentItem(value, true);
        }

        /// <summary>The page on screen: the current row of the inner list.</summary>
        internal View CurrentPage => inner.FindViewHolderForAdapterPosition(current)?.ItemView;

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (ItemCount == 0)
            {
                return;
            }
            item = Math.Max(0, Math.Min(item, ItemCount - 1));
            if (item == current)
            {
                return;
            }
            current = item;
            Dispatch(item, smoothScroll);
            inner.ScrollBy(item, smoothScroll);
        }

        private void InnerScrolled(int position)
        {
            if (position != current)
            {
                current = position;
                Dispatch(position, false);
            }
        }

        /// <summary>Selecting a page is told at once; the scroll to it is reported later, from the pager's own scrolling.</summary>
        private void Dispatch(int position, bool smooth)
        {
            foreach (var c in callbacks.ToArray())
            {
                if (smooth)
                {
                    c.OnPageScrollStateChanged(ScrollStateSettling);
                }
                c.OnPageSelected(position);
            }
            StandIn.MainLoop.Post(() =>
            {
                foreach (var c in callbacks.ToArray())
                {
                    c.OnPageScrolled(position, 0f, 0);
                    if (smooth)
                    {
                        c.OnPageScrollStateChanged(ScrollStateIdle);
                    }
                }
                for (int i = 0; transformer != null && i < ItemCount; i++)
                {
                    if (inner.FindViewHolderForAdapterPosition(i)?.ItemView is View page)
                    {
                        transformer.TransformPage(page, i - position);
                    }
                }
            });
        }

        public void RegisterOnPageChangeCallback(OnPageChangeCallback callback) => callbacks.Add(callback);

        public void SetPageTransformer(IPageTransformer transformer) => this.transformer = transformer;

        public void AddItemDecoration(RecyclerView.Widget.RecyclerView.ItemDecoration decor) => inner.AddItemDecoration(decor);

        public abstract class OnPageChangeCallback : Java.Lang.Object
        {
            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

            public virtual void OnPageSelected(int position) { }

            public virtual void OnPageScrollStateChanged(int state) { }
        }

        public interface IPageTransformer
        {
            void TransformPage(View page, float position);
        }
    }
}
