// Stand-in for the Android platform: what the device's user does to views (tap, long tap, type, check, select,
// swipe, the keyboard's action key) and what is on screen. Touches go through the same path as on a phone:
// list touch listeners may intercept, the touched view or its nearest consuming ancestor takes the gesture.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.ViewPager2.Widget;

namespace StandIn
{
    public static class Input
    {
        /// <summary>Whether the view is on screen: it and its ancestors are visible, not sized to nothing, and each
        /// parent shows it.</summary>
        public static bool IsOnScreen(View view)
        {
            for (View v = view; v != null; v = v.Parent as View)
            {
                if (!Shown(v))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool Shown(View v)
            => v.Visibility == ViewStates.Visible
                && (v.Parent is not ViewGroup g || g.ShowsChild(v))
                && !(v.LayoutParameters is { } lp && (lp.Width == 0 || lp.Height == 0) && (lp as LinearLayout.LayoutParams)?.Weight is null or 0);

        /// <summary>The children of a group that are on screen, in order.</summary>
        public static IEnumerable<View> ShownChildren(ViewGroup group)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                var c = group.GetChildAt(i);
                if (Shown(c))
                {
                    yield return c;
                }
            }
        }

        /// <summary>A tap: a down and an up event at the view, then the click where nothing consumed them otherwise.</summary>
        public static void Tap(View view) => Gesture(view, 0, 0);

        /// <summary>A press held long enough: the nearest long-clickable view's long click.</summary>
        public static bool LongTap(View view)
        {
            for (View v = view; v != null; v = v.Parent as View)
            {
                if (v.Enabled && (v.HasLongClickHandlers || v.LongClickable))
                {
                    return v.PerformLongClick();
                }
            }
            return false;
        }

        /// <summary>A tap on the part of a TextView's text that is a link (a ClickableSpan covering that text).</summary>
        public static bool TapLink(TextView view, string text)
        {
            if (view.TextFormatted is not SpannableStringInternal s)
            {
                return false;
            }
            string all = s.ToString();
            foreach (var (span, start, end, _) in s.spans)
            {
                if (span is ClickableSpan link && all.Substring(start, end - start).Contains(text, StringComparison.OrdinalIgnoreCase))
                {
                    link.OnClick(view);
                    return true;
                }
            }
            return false;
        }

        /// <summary>Typing into a field: it takes focus, then its whole text becomes the given text.</summary>
        public static void Type(TextView view, string text)
        {
            view.RequestFocus();
            view.Text = text;
        }

        /// <summary>The keyboard's action key (Done, Next, Search ...) on the focused field.</summary>
        public static bool PressAction(TextView view) => view.OnEditorAction(view.ImeOptions == ImeAction.Unspecified ? ImeAction.Done : view.ImeOptions);

        /// <summary>Picks item n: a drop-down's row, a number picker's value, a list's row (tapped) or a pager's page.</summary>
        public static bool Select(View view, int n)
        {
            switch (view)
            {
                case AutoCompleteTextView dropDown:
                    dropDown.SetListSelection(n);
                    dropDown.PerformCompletion();
                    return true;
                case NumberPicker picker:
                    picker.Value = n;
                    return true;
                case ViewPager2 pager:
                    pager.SetCurrentItem(n, true);
                    return true;
                case RecyclerView list when list.FindViewHolderForAdapterPosition(n) is RecyclerView.ViewHolder h:
                    Tap(h.ItemView);
                    return true;
            }
            return false;
        }

        /// <summary>A swipe to the left or right (or down): a pager turns a page, a list row swipes through the list's
        /// ItemTouchHelper, a pull-to-refresh layout refreshes; other views get the touch events of a fling.</summary>
        public static bool Swipe(View view, string direction)
        {
            bool left = direction == "left";
            for (View v = view; v != null; v = v.Parent as View)
            {
                switch (v)
                {
                    case ViewPager2 pager when pager.UserInputEnabled && (direction == "left" || direction == "right"):
                        pager.SetCurrentItem(pager.CurrentItem + (left ? 1 : -1), true);
                        return true;
                    case SwipeRefreshLayout refresh when direction == "down":
                        refresh.PullToRefresh();
                        return true;
                    case RecyclerView list when v != view && ItemTouchHelper.Attached.TryGetValue(list, out var helper):
                        var row = list.GetChildViewHolder(Child(list, view));
                        if (row != null && helper.Swipe(list, row, left ? ItemTouchHelper.Left : ItemTouchHelper.Right))
                        {
                            return true;
                        }
                        break;
                }
            }
            float dx = direction == "left" ? -300 : direction == "right" ? 300 : 0;
            float dy = direction == "up" ? -300 : direction == "down" ? 300 : 0;
            return Gesture(view, dx, dy);
        }

        private static View Child(ViewGroup group, View descendant)
        {
            View v = descendant;
            while (v != null && v.Parent != group)
            {
                v = v.Parent as View;
            }
            return v;
        }

        /// <summary>Down at the view, a move and up moved by (dx, dy) when it is a swipe.</summary>
        private static bool Gesture(View view, float dx, float dy)
        {
            long t = MainLoop.Now;
            const float x0 = 400, y0 = 400;
            var down = MotionEvent.Obtain(t, t, MotionEventActions.Down, x0, y0, 0);
            View target = Deliver(view, down, null);
            if (target == null)
            {
                return false;
            }
            if (dx != 0 || dy != 0)
            {
                Deliver(view, MotionEvent.Obtain(t, t + 50, MotionEventActions.Move, x0 + dx / 2, y0 + dy / 2, 0), target);
            }
            Deliver(view, MotionEvent.Obtain(t, t + 100, MotionEventActions.Up, x0 + dx, y0 + dy, 0), target);
            return true;
        }

        /// <summary>Offers the event to intercepting ancestors, then to the target (or, for a down, the view and its
        /// ancestors until one consumes it). Returns the view that consumed it.</summary>
        private static View Deliver(View view, MotionEvent e, View target)
        {
            var chain = new List<View>();
            for (View v = view; v != null; v = v.Parent as View)
            {
                chain.Add(v);
            }
            for (int i = chain.Count - 1; i > 0; i--)
            {
                if (chain[i] is ViewGroup g && g.InterceptTouch(e))
                {
                    return g;
                }
            }
            if (target != null)
            {
                target.DispatchTouchEvent(e);
                return target;
            }
            return chain.FirstOrDefault(v => v.DispatchTouchEvent(e));
        }
    }
}
