/*
 * Lists the user's past redeliveries, read from a local SQLite store in the order the store
 * returns, and lets the user delete one entry, delete all, or start a new booking. When the list
 * is empty it records an analytics error, hides the separator and action buttons, and shows an
 * explanatory dialog. Both delete paths confirm through a dialog, change the store and then the
 * adapter, open the redelivery menu, and finish this screen. Booking again resets shared booking
 * state before launching the first question screen.
 */
using Android.App;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyRedelivery.Inflight;
using SelveTor.Droid.RecycleView.Adapter;
using Library.SelveTor.Portable.Models.RedeliveryInflight;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using System;
using SelveTor.Droid.Dialogs;
using Library.SelveTor.Shared.Tealium;

namespace SelveTor.Droid.JourneyRedelivery
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class RedeliveryHistoryActivity : BaseActivity
    {
        /// <summary>
        /// Created in OnCreate before the first list load; every read and delete on this screen
        /// goes through this instance.
        /// </summary>
        SqlRedeliveryHistory sqlHistory;
        RecyclerView recycleview;
        RedeliveryHistoryAdapter adapter;
        List<RedeliveryHistoryModel> redeliveryHistoryList;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.Redelivery_History;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_redelivery_history);

            _ = new CustomToolbar(this, StringResource.redelivery_history, null);

            footer = new Footer(this, thisViewType);

            //Setup views
            LinearLayout linearLayoutBackground = FindViewById<LinearLayout>(Resource.Id.linearlayout_redelivery_history);
            linearLayoutBackground.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

            sqlHistory = new SqlRedeliveryHistory();

            recycleview = FindViewById<RecyclerView>(Resource.Id.recyclerview_redelivery_history);
            recycleview.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
            recycleview.SetLayoutManager(new LinearLayoutManager(this));

            // Loaded once here and given to the adapter along with the single-item delete
            // callback; only the delete-all path reloads it from the store.
            redeliveryHistoryList = GetListOfRedeliveryHistoryModels();

            adapter = new RedeliveryHistoryAdapter(this, redeliveryHistoryList, DeleteItemDialog);
            recycleview.SetAdapter(adapter);

            View view = FindViewById<View>(Resource.Id.seperator);
            LinearLayout emptyListActions = FindViewById<LinearLayout>(Resource.Id.empty_list_actions);

            var bookRedeliveryButton = FindViewById<ButtonPrimary>(Resource.Id.BookRedelivery);
            bookRedeliveryButton.Text = StringResource.book_another_redelivery;
            bookRedeliveryButton.Click += BookAnotherRedeliveryClick;

            var deleteHistoryButton = FindViewById<ButtonSecondary>(Resource.Id.DeleteHistory);
            deleteHistoryButton.Text = StringResource.delete_history;
            deleteHistoryButton.Click += DeleteHistoryClick;

            // Invisible rather than Gone keeps the hidden views' space in the layout while
            // removing them from sight, and the dialog reuses the tracked error's message so the
            // user sees the same text that was recorded.
            if (redeliveryHistoryList.Count == 0)
            {
                TealiumHelper.TrackError(Application, TealiumViewType.Redelivery.ErrorNoRedeliveryHistory);

                view.Visibility = ViewStates.Invisible;
                emptyListActions.Visibility = ViewStates.Invisible;

                var dialog = new TooltipDialog(this, message: TealiumViewType.Redelivery.ErrorNoRedeliveryHistory.Message);
                dialog.AddPositiveButton(this, StringResource.ok);

                dialog.Show();
            }
        }
        private List<RedeliveryHistoryModel> GetListOfRedeliveryHistoryModels()
        {
            // Returns null only if sqlHistory has not been created yet; OnCreate creates it before
            // the first call.
            return sqlHistory?.GetItemsOrdered(this);
        }

        /// <summary>
        /// position is the row index in the adapter and id is the store key; both are needed
        /// because the stored item and the on-screen row are removed separately.
        /// </summary>
        private void DeleteItemDialog(int position, int id)
        {
            TooltipDialog dialog = new TooltipDialog(this, StringResource.delete_redelivery, StringResource.are_you_sure_you_want_to_delete_this_redelivery);
            dialog.AddPositiveButton(this, StringResource.delete, () =>
            {
                sqlHistory?.DeleteSqlLiteItem(id);
                // The store is changed first and the adapter second; then the menu activity is
                // started and this one finished, so the screen is left whatever the list now
                // holds.
                adapter.RemoveItemAtPostion(position);

                TransitionHelper.StartActivity<RedeliveryActivity>(this);
                Finish();
            });

            dialog.AddNegativeButton(this, StringResource.cancel, () => { });

            dialog.Show();
        }

        public void DeleteAllItemsDialog()
        {
            TooltipDialog dialog = new TooltipDialog(this, StringResource.delete_history, StringResource.are_you_sure_you_want_to_delete_your_redelivery_history);
            dialog.AddPositiveButton(this, StringResource.delete, () =>
            {
                sqlHistory?.DeleteAll();
                // Reloads from the store after the delete rather than clearing the adapter
                // directly, so the adapter shows whatever the store now returns.
                adapter.UpdateList(GetListOfRedeliveryHistoryModels());

                TransitionHelper.StartActivity<RedeliveryActivity>(this);
                Finish();
            });

            dialog.AddNegativeButton(this, StringResource.cancel, () => { });

            dialog.Show();
        }

        public void BookAnotherRedeliveryClick(object sender, System.EventArgs e)
        {
            // Shared state is reset before the launch: a static flag on the question screen, the
            // booking model instance and the in-flight progress. All three are cleared before the
            // question screen is started through the clear-single-top helper.
            RedeliveryQuestion1Activity.ClearPageData = true;
            RedeliveryModel.ClearInstance();
            RedeliveryInflightProgressModel.Instance.Reset();
            TransitionHelper.StartActivityClearSingleTop<RedeliveryQuestion1Activity>(this);
        }

        private void DeleteHistoryClick(object sender, System.EventArgs e)
        {
            // The analytics event is recorded as soon as the button is tapped, whatever the user
            // then chooses in the confirmation dialog.
            TealiumHelper.TrackEvent(Application, TealiumViewType.Redelivery_History.DeleteHistoryEvent);
            DeleteAllItemsDialog();
        }
    }
}
