/*
 * Hosts the paged list of orders. The fragment creates OrderHistoryAdapter itself, so the host
 * fills it through TransactionsAdapter only after OnCreateView has run. The host listens to
 * LastTransactionVisible to fetch the next page and brackets that fetch with ShowSpinner and
 * HideSpinner.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyMyHistory
{
    /// <summary>
    /// The digital receipts tab: the orders list and the spinner shown while a further page loads.
    /// LastTransactionVisible is raised whenever the list moves with its last order in view.
    /// </summary>
    public class OrderHistoryContainerFragment : Fragment
    {
        private ProgressBar spinner;

        public event EventHandler LastTransactionVisible;

        /// <summary>
        /// Null until OnCreateView runs.
        /// </summary>
        public OrderHistoryAdapter TransactionsAdapter { get; private set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_order_history_container, container, false);
            spinner = view.FindViewById<ProgressBar>(Resource.Id.progress_bar_order_history);
            // Hidden until the host asks for it while a page loads.
            spinner.Visibility = ViewStates.Gone;

            var layoutManager = new LinearLayoutManager(Activity);
            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recycler_view_order_history);
            recyclerView.SetLayoutManager(layoutManager);
            TransactionsAdapter = new OrderHistoryAdapter(Activity);
            recyclerView.SetAdapter(TransactionsAdapter);
            recyclerView.AddOnScrollListener(new LastTransactionScrollListener(layoutManager, () => LastTransactionVisible?.Invoke(this, EventArgs.Empty)));
            return view;
        }

        /// <summary>
        /// Both spinner methods do nothing if they are called before the view exists.
        /// </summary>
        public void ShowSpinner()
        {
            if (spinner != null)
            {
                spinner.Visibility = ViewStates.Visible;
            }
        }

        public void HideSpinner()
        {
            if (spinner != null)
            {
                spinner.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The rows are the orders and a closing row, so the last order is the one before last.
        /// </summary>
        private class LastTransactionScrollListener : RecyclerView.OnScrollListener
        {
            private readonly LinearLayoutManager layoutManager;
            private readonly Action lastTransactionVisible;

            public LastTransactionScrollListener(LinearLayoutManager layoutManager, Action lastTransactionVisible)
            {
                this.layoutManager = layoutManager;
                this.lastTransactionVisible = lastTransactionVisible;
            }

            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
                base.OnScrolled(recyclerView, dx, dy);
                // ItemCount includes the closing row: with 10 orders it is 11, and the event fires
                // once position 9, the last order, is visible. The ItemCount > 1 test stops a list
                // holding only the closing row from firing, since ItemCount - 2 would then be -1
                // and any position would pass. The event fires on every scroll callback while this
                // holds, so handlers receive it many times.
                if (layoutManager.ItemCount > 1 && layoutManager.FindLastVisibleItemPosition() >= layoutManager.ItemCount - 2)
                {
                    lastTransactionVisible();
                }
            }
        }
    }
}
