// Stand-in for AndroidX RecyclerView's layout managers, scrollers, decorations and ItemTouchHelper.
// All rows are on screen, so the first visible row is the one scrolled to and the last is the last row.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        public int Orientation { get; set; }

        public bool ReverseLayout { get; set; }

        public int FindFirstVisibleItemPosition() => ItemCount == 0 ? RecyclerView.NoPosition : Math.Min(RecyclerView?.ScrolledTo ?? 0, ItemCount - 1);

        public int FindLastVisibleItemPosition() => ItemCount - 1;
    }

    public class LinearSmoothScroller : RecyclerView.SmoothScroller
    {
        public LinearSmoothScroller(Context context) { }

        /// <summary>
        /// Nothing is put into the action. AndroidX fills it with the distance and the time needed
        /// to settle on the target.
        /// </summary>
        protected override void OnTargetFound(View targetView, RecyclerView.State state, Action action) { }

        protected int CalculateTimeForDeceleration(int dx) => (int)Math.Ceiling(Math.Abs(dx) * 25f / 0.3356f / 1000f);
    }

    /// <summary>Nothing is laid out: every view starts at 0 and has its (zero) height.</summary>
    public class OrientationHelper : Java.Lang.Object
    {
        private readonly RecyclerView.LayoutManager layoutManager;

        private OrientationHelper(RecyclerView.LayoutManager layoutManager) { this.layoutManager = layoutManager; }

        public static OrientationHelper CreateVerticalHelper(RecyclerView.LayoutManager layoutManager) => new(layoutManager);

        public int StartAfterPadding => layoutManager.RecyclerView?.PaddingTop ?? 0;

        public int End => layoutManager.RecyclerView?.Height ?? 0;

        public int TotalSpace => End - StartAfterPadding - (layoutManager.RecyclerView?.PaddingBottom ?? 0);

        /// <summary>
        /// Margins and decoration insets are ignored here, unlike AndroidX's helper.
        /// </summary>
        public int GetDecoratedStart(View view) => view.Top;

        public int GetDecoratedMeasurement(View view) => view.Height;
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        /// <summary>
        /// Any orientation is taken and no divider is drawn. AndroidX throws for values other than
        /// Horizontal and Vertical.
        /// </summary>
        public DividerItemDecoration(Context context, int orientation) { Orientation = orientation; }

        public int Orientation { get; }
    }

    /// <summary>The device's swipe on a row of an attached list calls the callback's OnSwiped when it allows that direction.</summary>
    public class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Left = 4;
        public const int Right = 8;
        public const int Up = 1;
        public const int Down = 2;

        private readonly Callback callback;

        public ItemTouchHelper(Callback callback) { this.callback = callback; }

        internal static System.Runtime.CompilerServices.ConditionalWeakTable<RecyclerView, ItemTouchHelper> Attached { get; } = new();

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            // Passing null detaches nothing here. AndroidX removes the helper from the list it was
            // attached to.
            if (recyclerView != null)
            {
                Attached.AddOrUpdate(recyclerView, this);
                recyclerView.AddItemDecoration(this);
            }
        }

        internal bool Swipe(RecyclerView rv, RecyclerView.ViewHolder holder, int direction)
        {
            int flags = callback.GetMovementFlags(rv, holder);
            if (((flags >> 8) & 0xFF & direction) == 0)
            {
                return false;
            }
            callback.OnSwiped(holder, direction);
            return true;
        }

        public abstract class Callback : Java.Lang.Object
        {
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);

            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);

            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => (swipeFlags | dragFlags) | swipeFlags << 8 | dragFlags << 16;
        }

        public abstract class SimpleCallback : Callback
        {
            private readonly int dragDirs;
            private readonly int swipeDirs;

            protected SimpleCallback(int dragDirs, int swipeDirs)
            {
                this.dragDirs = dragDirs;
                this.swipeDirs = swipeDirs;
            }

            public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) => MakeMovementFlags(dragDirs, swipeDirs);
        }
    }
}
