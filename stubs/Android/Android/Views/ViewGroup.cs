// Stand-in for the Android platform: android.view.ViewGroup and its LayoutParams.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public class ViewGroup : View, IViewParent
    {
        internal readonly List<View> Children = new();

        public ViewGroup(Context context) : base(context) { }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => Children.Count;

        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

        /// <summary>The layout params an inflated child of this group gets (GenerateLayoutParams(attrs) on Android).</summary>
        internal virtual LayoutParams CreateLayoutParams(int width, int height, IAttributeSet attrs) => new MarginLayoutParams(width, height);

        /// <summary>Layout params of another group's kind are converted to this group's kind, keeping size and margins.</summary>
        private LayoutParams Fit(LayoutParams lp)
        {
            var made = CreateLayoutParams(lp?.Width ?? LayoutParams.WrapContent, lp?.Height ?? LayoutParams.WrapContent, null);
            if (lp != null && made.GetType().IsInstanceOfType(lp))
            {
                return lp;
            }
            if (lp is MarginLayoutParams m && made is MarginLayoutParams to)
            {
                to.SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }
            return made;
        }

        /// <summary>A group may take over a touch meant for one of its children (RecyclerView's item touch listeners).</summary>
        internal virtual bool InterceptTouch(MotionEvent e) => false;

        /// <summary>Whether this group currently puts the child on screen (a pager its current page, a closed menu not its menu).</summary>
        internal virtual bool ShowsChild(View child) => true;

        /// <summary>
        /// Clipping is not kept in this stub; on Android this decides whether children may draw
        /// into the group's padding.
        /// </summary>
        public void SetClipToPadding(bool clip) { }

        public virtual void AddView(View child) => AddView(child, -1, child.LayoutParameters);

        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters);

        public void AddView(View child, LayoutParams lp) => AddView(child, -1, lp);

        public virtual void AddView(View child, int index, LayoutParams lp)
        {
            // A child that already has a parent is moved here from it in this stub, while Android
            // throws IllegalStateException until the old parent removes the child itself.
            if (child.Parent is ViewGroup old)
            {
                old.RemoveView(child);
            }
            child.LayoutParameters = Fit(lp);
            // An index past the end adds the child last in this stub, where Android throws
            // IndexOutOfBoundsException.
            Children.Insert(index < 0 || index > Children.Count ? Children.Count : index, child);
            child.Parent = this;
            if (IsAttachedToWindow)
            {
                child.DispatchAttached();
            }
            else if (Id == Android.Resource.Id.Content)
            {
                // A window's content frame: the window is attached after the activity has resumed.
                StandIn.MainLoop.Post(RootView.DispatchAttached);
            }
        }

        public virtual void RemoveView(View child)
        {
            if (Children.Remove(child))
            {
                child.Parent = null;
                child.DispatchDetached();
            }
        }

        public virtual void RemoveViewAt(int index) => RemoveView(Children[index]);

        public virtual void RemoveAllViews()
        {
            foreach (var c in Children)
            {
                c.Parent = null;
                c.DispatchDetached();
            }
            Children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var c in Children)
            {
                var v = c.FindViewTraversal(id);
                if (v != null)
                {
                    return v;
                }
            }
            return null;
        }

        public override View FindFocus()
        {
            if (IsFocused)
            {
                return this;
            }
            foreach (var c in Children)
            {
                var v = c.FindFocus();
                if (v != null)
                {
                    return v;
                }
            }
            return null;
        }

        public override bool HasFocus => FindFocus() != null;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            /// <summary>
            /// A null source gives wrap-content sizes here, while Android throws
            /// NullPointerException reading its width.
            /// </summary>
            public LayoutParams(LayoutParams source) : this(source?.Width ?? WrapContent, source?.Height ?? WrapContent) { }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m)
                {
                    SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
                }
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
