/*
 * Turns left swipes on recently tracked rows into a popup of action buttons. GetMovementFlags
 * decides which rows may swipe. When a swipe completes, OnSwiped builds one button per entry given
 * to InstantiateUnderlayButton and shows them in a popup over the row's end. Closing the popup, by
 * a button or a touch outside, rebinds the row so it returns to place. With no buttons set, the
 * popup is empty.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.RecycleView.ViewHolder;

namespace SelveTor.Droid.RecycleView.Helper
{
    /// <summary>
    /// Swiping a tracked item to the left reveals its buttons (for example Delete and Open) beside
    /// the row; tapping one runs its action for that row and closes them. Only item rows swipe,
    /// and only while SwipeEnabled.
    /// </summary>
    public class SwipeController : ItemTouchHelper.Callback
    {
        private readonly Activity activity;
        private readonly RecyclerView recyclerView;
        private List<SwipeActionButton> buttons = new List<SwipeActionButton>();
        /// <summary>
        /// The popup on screen, if any. Only one is kept, so a new swipe dismisses the previous one
        /// first.
        /// </summary>
        private PopupWindow revealed;

        public bool SwipeEnabled { get; set; } = true;

        /// <summary>attach: whether the controller starts listening to the list's swipes now.</summary>
        public SwipeController(Activity activity, RecyclerView recyclerView, bool attach)
        {
            this.activity = activity;
            this.recyclerView = recyclerView;
            if (attach)
            {
                // With attach false, nothing calls this callback until an ItemTouchHelper is
                // attached to it elsewhere.
                new ItemTouchHelper(this).AttachToRecyclerView(recyclerView);
            }
        }

        public void InstantiateUnderlayButton(List<SwipeActionButton> underlayButtons)
        {
            buttons = underlayButtons;
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            // Allows no drag directions, and a left swipe only for
            // TrackAnItemRecentlyTrackedViewHolder rows, so other row types never swipe.
            return MakeMovementFlags(0, SwipeEnabled && viewHolder is TrackAnItemRecentlyTrackedViewHolder ? ItemTouchHelper.Left : 0);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            // With no drag flags and false here, rows can't be reordered.
            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            // Captured now, so every button and the dismiss handler act on the swiped row's
            // position at the time of the swipe.
            var position = viewHolder.BindingAdapterPosition;
            revealed?.Dismiss();
            var row = new LinearLayout(activity) { Orientation = Orientation.Horizontal };
            foreach (var button in buttons)
            {
                var view = new Button(activity) { Text = button.Text };
                view.SetBackgroundColor(button.Color);
                if (button.ImageResourceId != 0)
                {
                    view.SetCompoundDrawablesWithIntrinsicBounds(0, button.ImageResourceId, 0, 0);
                }
                view.Click += (sender, e) =>
                {
                    revealed?.Dismiss();
                    // Rebinding the swiped row brings it back after ItemTouchHelper left it moved
                    // aside.
                    recyclerView.GetAdapter()?.NotifyItemChanged(position);
                    // The action runs after the popup is gone and the row has been asked to
                    // rebind.
                    button.OnClick?.Invoke(position);
                };
                row.AddView(view);
            }
            revealed = new PopupWindow(row, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { OutsideTouchable = true, Focusable = true };
            // Also covers touches outside, so the row comes back however the popup closes; after a
            // button tap the row is notified twice.
            revealed.DismissEvent += (sender, e) => recyclerView.GetAdapter()?.NotifyItemChanged(position);
            // A negative y offset equal to the row height lifts the popup from below the row onto
            // it, aligned to the row's end.
            revealed.ShowAsDropDown(viewHolder.ItemView, 0, -viewHolder.ItemView.Height, GravityFlags.End);
        }
    }
}
