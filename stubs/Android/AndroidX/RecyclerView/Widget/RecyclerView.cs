// Stand-in for AndroidX RecyclerView. Every item is bound and kept as a child view (nothing scrolls out of sight),
// so the device sees and taps all rows. Notify* calls update the rows they name, as on Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        private Adapter adapter;
        private LayoutManager layout;
        private readonly List<ViewHolder> holders = new();
        private readonly List<OnScrollListener> scrollListeners = new();
        private readonly List<IOnItemTouchListener> touchListeners = new();
        private readonly List<ItemDecoration> decorations = new();

        public RecyclerView(Context context) : base(context) { }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

        protected RecyclerView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool NestedScrollingEnabled { get; set; } = true;

        public int ScrollState { get; private set; }

        /// <summary>The position the list was last scrolled to.</summary>
        public int ScrolledTo { get; private set; }

        internal IReadOnlyList<ViewHolder> Holders => holders;

        internal event Action<int> Scrolled;

        /// <summary>Set by a ViewPager2 on its inner list: which rows are on screen.</summary>
        internal Func<View, bool> Shows { get; set; }

        internal override bool ShowsChild(View child) => Shows?.Invoke(child) ?? true;

        public Adapter GetAdapter() => adapter;

        public virtual void SetAdapter(Adapter newAdapter)
        {
            adapter?.Detach(this);
            adapter = newAdapter;
            foreach (var h in holders)
            {
                h.Unbind();
            }
            holders.Clear();
            RemoveAllViews();
            adapter?.Attach(this);
            DataSetChanged();
        }

        public LayoutManager GetLayoutManager() => layout;

        public void SetLayoutManager(LayoutManager layoutManager)
        {
            // A manager already set on another list is just moved to this one. AndroidX throws
            // IllegalArgumentException for a manager attached elsewhere.
            layout = layoutManager;
            if (layout != null)
            {
                layout.RecyclerView = this;
            }
        }

        /// <summary>
        /// Decorations are only collected here: none of them adds offsets or draws, unlike
        /// AndroidX.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) => decorations.Add(decor);

        public void AddOnScrollListener(OnScrollListener listener) => scrollListeners.Add(listener);

        public void RemoveOnScrollListener(OnScrollListener listener) => scrollListeners.Remove(listener);

        public void AddOnItemTouchListener(IOnItemTouchListener listener) => touchListeners.Add(listener);

        public void RemoveOnItemTouchListener(IOnItemTouchListener listener) => touchListeners.Remove(listener);

        /// <summary>Item touch listeners see a touch on a row first and may take it over.</summary>
        internal override bool InterceptTouch(MotionEvent e)
        {
            foreach (var l in touchListeners.ToArray())
            {
                if (l.OnInterceptTouchEvent(this, e))
                {
                    l.OnTouchEvent(this, e);
                    return true;
                }
            }
            return false;
        }

        public int GetChildAdapterPosition(View child) => holders.FirstOrDefault(h => h.ItemView == child)?.BindingAdapterPosition ?? NoPosition;

        /// <summary>
        /// A view that is not a row gives null here. AndroidX throws IllegalArgumentException when
        /// the view is not a direct child of the list.
        /// </summary>
        public ViewHolder GetChildViewHolder(View child) => holders.FirstOrDefault(h => h.ItemView == child);

        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < holders.Count ? holders[position] : null;

        public virtual void ScrollToPosition(int position) => ScrollBy(position, false);

        public virtual void SmoothScrollToPosition(int position) => ScrollBy(position, true);

        /// <summary>The device's scroll or fling to a position: the list (and a pager on it) is there first, then the scroll listeners
        /// hear it as a move of one row per position.</summary>
        internal void ScrollBy(int position, bool smooth)
        {
            if (adapter == null || adapter.ItemCount == 0)
            {
                return;
            }
            position = Math.Max(0, Math.Min(position, adapter.ItemCount - 1));
            int delta = position - ScrolledTo;
            ScrolledTo = position;
            bool vertical = (layout as LinearLayoutManager)?.Orientation != LinearLayoutManager.Horizontal;
            if (smooth)
            {
                SetScrollState(ScrollStateSettling);
            }
            Scrolled?.Invoke(position);
            foreach (var l in scrollListeners.ToArray())
            {
                l.OnScrolled(this, vertical ? 0 : delta, vertical ? delta : 0);
            }
            if (smooth)
            {
                SetScrollState(ScrollStateIdle);
            }
        }

        private void SetScrollState(int state)
        {
            ScrollState = state;
            foreach (var l in scrollListeners.ToArray())
            {
                l.OnScrollStateChanged(this, state);
            }
        }

        internal void DataSetChanged()
        {
            int count = adapter?.ItemCount ?? 0;
            while (holders.Count > count)
            {
                RemoveAt(holders.Count - 1);
            }
            for (int i = 0; i < count; i++)
            {
                Bind(i, i < holders.Count ? holders[i] : null, i >= holders.Count);
            }
        }

        internal void ItemsChanged(int start, int count)
        {
            for (int i = start; i < start + count && i < holders.Count; i++)
            {
                Bind(i, holders[i], false);
            }
        }

        internal void ItemsInserted(int start, int count)
        {
            for (int i = start; i < start + count; i++)
            {
                Bind(i, null, true);
            }
            Renumber();
        }

        internal void ItemsRemoved(int start, int count)
        {
            for (int i = 0; i < count && start < holders.Count; i++)
            {
                RemoveAt(start);
            }
            Renumber();
        }

        private void RemoveAt(int index)
        {
            var h = holders[index];
            holders.RemoveAt(index);
            RemoveView(h.ItemView);
            h.Unbind();
        }

        private void Renumber()
        {
            for (int i = 0; i < holders.Count; i++)
            {
                holders[i].Position = i;
            }
        }

        /// <summary>Binds position i: a holder of the same view type is bound again, otherwise a new one is created.</summary>
        private void Bind(int i, ViewHolder holder, bool insert)
        {
            int type = adapter.GetItemViewType(i);
            if (holder == null || holder.ItemViewType != type)
            {
                var created = adapter.OnCreateViewHolder(this, type)
                    ?? throw new InvalidOperationException($"{adapter.GetType().Name}.OnCreateViewHolder returned null");
                created.ItemViewType = type;
                if (holder != null)
                {
                    int at = holders.IndexOf(holder);
                    RemoveView(holder.ItemView);
                    holder.Unbind();
                    holders[at] = created;
                    AddView(created.ItemView, at, created.ItemView.LayoutParameters ?? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
                }
                else
                {
                    int at = insert ? Math.Min(i, holders.Count) : holders.Count;
                    holders.Insert(at, created);
                    AddView(created.ItemView, at, created.ItemView.LayoutParameters ?? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
                }
                holder = created;
            }
            holder.Position = i;
            holder.ItemId = adapter.GetItemId(i);
            holder.Owner = this;
            adapter.OnBindViewHolder(holder, i, new List<Java.Lang.Object>());
        }

        internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height, IAttributeSet attrs) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<RecyclerView> attached = new();

            public abstract int ItemCount { get; }

            /// <summary>
            /// This is a plain property here. AndroidX throws IllegalStateException when stable ids
            /// are changed while the adapter has observers.
            /// </summary>
            public bool HasStableIds { get; set; }

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => NoPosition;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);

            public virtual void OnViewRecycled(ViewHolder holder) { }

            internal void Attach(RecyclerView rv) => attached.Add(rv);

            internal void Detach(RecyclerView rv) => attached.Remove(rv);

            public void NotifyDataSetChanged() => attached.ToList().ForEach(r => r.DataSetChanged());

            public void NotifyItemChanged(int position) => NotifyItemRangeChanged(position, 1);

            /// <summary>
            /// The payload is dropped, so OnBindViewHolder always gets an empty list. AndroidX
            /// passes the payload on to the bound holder.
            /// </summary>
            public void NotifyItemChanged(int position, Java.Lang.Object payload) => NotifyItemRangeChanged(position, 1);

            public void NotifyItemRangeChanged(int positionStart, int itemCount) => attached.ToList().ForEach(r => r.ItemsChanged(positionStart, itemCount));

            public void NotifyItemInserted(int position) => NotifyItemRangeInserted(position, 1);

            public void NotifyItemRangeInserted(int positionStart, int itemCount) => attached.ToList().ForEach(r => r.ItemsInserted(positionStart, itemCount));

            public void NotifyItemRemoved(int position) => NotifyItemRangeRemoved(position, 1);

            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => attached.ToList().ForEach(r => r.ItemsRemoved(positionStart, itemCount));

            internal void Recycled(ViewHolder holder) => OnViewRecycled(holder);
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentException("itemView may not be null");
            }

            protected ViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public View ItemView { get; }

            internal int Position { get; set; } = NoPosition;

            internal RecyclerView Owner { get; set; }

            public int ItemViewType { get; internal set; }

            public long ItemId { get; internal set; } = NoPosition;

            public int AdapterPosition => Position;

            public int BindingAdapterPosition => Position;

            public int AbsoluteAdapterPosition => Position;

            public int LayoutPosition => Position;

            internal void Unbind()
            {
                if (Owner?.adapter != null && Position != NoPosition)
                {
                    Owner.adapter.Recycled(this);
                }
                Position = NoPosition;
            }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }

            /// <summary>
            /// This is always true here. AndroidX reports the list's clipToPadding setting, which
            /// can be turned off.
            /// </summary>
            public bool ClipToPadding => true;

            public int ItemCount => RecyclerView?.adapter?.ItemCount ?? 0;

            public int ChildCount => RecyclerView?.ChildCount ?? 0;

            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);

            public View FindViewByPosition(int position) => RecyclerView?.FindViewHolderForAdapterPosition(position)?.ItemView;

            public virtual void ScrollToPosition(int position) => RecyclerView?.ScrollToPosition(position);

            public virtual void SmoothScrollToPosition(RecyclerView recyclerView, State state, int position) => recyclerView?.SmoothScrollToPosition(position);

            /// <summary>
            /// Every layout manager saves the scrolled-to position here. AndroidX's base
            /// LayoutManager returns null and leaves saving to subclasses such as
            /// LinearLayoutManager.
            /// </summary>
            public virtual Android.OS.IParcelable OnSaveInstanceState() => new SavedState(RecyclerView?.ScrolledTo ?? 0);

            public virtual void OnRestoreInstanceState(Android.OS.IParcelable state)
            {
                if (state is SavedState s)
                {
                    ScrollToPosition(s.Position);
                }
            }

            private sealed class SavedState : Java.Lang.Object, Android.OS.IParcelable
            {
                public SavedState(int position) { Position = position; }

                public int Position { get; }
            }

            /// <summary>The scroller finds its target at once and the list is scrolled there.</summary>
            public virtual void StartSmoothScroll(SmoothScroller smoothScroller)
            {
                var target = FindViewByPosition(smoothScroller.TargetPosition);
                if (target != null)
                {
                    smoothScroller.TargetFound(target, new State(ItemCount));
                }
                RecyclerView?.ScrollBy(smoothScroller.TargetPosition, true);
            }
        }

        public class State : Java.Lang.Object
        {
            internal State(int itemCount) { ItemCount = itemCount; }

            public int ItemCount { get; }
        }

        public abstract class SmoothScroller : Java.Lang.Object
        {
            public int TargetPosition { get; set; } = NoPosition;

            protected abstract void OnTargetFound(View targetView, State state, Action action);

            internal void TargetFound(View targetView, State state) => OnTargetFound(targetView, state, new Action());

            public class Action : Java.Lang.Object
            {
                /// <summary>
                /// This is ignored here. AndroidX uses it to drive the scroll toward the target.
                /// </summary>
                public void Update(int dx, int dy, int duration, Android.Views.Animations.IInterpolator interpolator) { }
            }
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            /// <summary>
            /// The rectangle is left as it was passed in. AndroidX's default sets all four sides to
            /// zero.
            /// </summary>
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) { }

            public virtual void OnDraw(Canvas c, RecyclerView parent, State state) { }
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }

            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }

        public interface IOnItemTouchListener
        {
            bool OnInterceptTouchEvent(RecyclerView recyclerView, MotionEvent e);

            void OnTouchEvent(RecyclerView recyclerView, MotionEvent e);

            void OnRequestDisallowInterceptTouchEvent(bool disallow);
        }
    }
}
