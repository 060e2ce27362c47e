/*
 * Shows the saved paper receipts read from the local database and keeps the empty message in step
 * with them. Adding a receipt is handed to the hosting MyHistoryActivity. After a save, that
 * screen calls UploadPhotoProcess, which reloads the list, scrolls to the top and confirms the
 * save.
 */
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyMyHistory
{
    /// <summary>
    /// The paper receipts tab: photos of receipts kept on the phone, newest first, and the button
    /// that takes a new one.
    /// </summary>
    public class PostageReceiptsContainerFragment : Fragment
    {
        /// <summary>
        /// Null until OnCreateView runs; it starts filled from GetItemsOrdered.
        /// </summary>
        public PostageReceiptsAdapter adapter;

        private RecyclerView recyclerView;
        private TextviewPrimary emptyMessage;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_postage_receipts_container, container, false);
            FontHelper.SetStyle(Activity, view.FindViewById<TextviewPrimary>(Resource.Id.tv_paper_receipts_info), StringResource.keep_your_paper_receipts_, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            emptyMessage = view.FindViewById<TextviewPrimary>(Resource.Id.tv_no_paper_receipts);
            FontHelper.SetStyle(Activity, emptyMessage, StringResource.you_have_no_paper_receipts_, FontSizeType.Font16, FontFaceType.Regular, ColorHelper.RMGreyHex404044);

            var addButton = view.FindViewById<ButtonPrimary>(Resource.Id.button_add_new_paper_receipt);
            addButton.Text = StringResource.add_a_new_paper_receipt;
            // If the fragment sits in any other activity, the cast yields null and the click does
            // nothing.
            addButton.Click += (s, e) => (Activity as MyHistoryActivity)?.AddNewProofOfPostingClick();

            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recycler_view_paper_receipts);
            recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            adapter = new PostageReceiptsAdapter(Activity, recyclerView);
            recyclerView.SetAdapter(adapter);
            // The first load happens here; later loads come from the host or from
            // UploadPhotoProcess.
            adapter.UpdateList(new SqlMyProofsOfPosting().GetItemsOrdered(Activity));
            return view;
        }

        /// <summary>
        /// After a new receipt was saved: the list from the top, and the user told it was saved.
        /// </summary>
        public void UploadPhotoProcess()
        {
            // Clears the flag that PostageReceiptsResultActivity sets after a save.
            MyHistoryActivity.HasUploadedProofOfPostagePhoto = false;
            // The list is read again from the database so it contains the new row, and position 0
            // is where that row sits given the list's order.
            adapter?.UpdateList(new SqlMyProofsOfPosting().GetItemsOrdered(Activity));
            UpdateEmptyMessage();
            recyclerView?.ScrollToPosition(0);
            TooltipDialog.ShowOkDialog(Activity, StringResource.saved, StringResource.your_image_has_been_saved);
        }

        /// <summary>
        /// The screen reloads the list before this runs, so the message follows it.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            UpdateEmptyMessage();
        }

        private void UpdateEmptyMessage()
        {
            // Only one of the message and the list is visible: with no receipts the message shows
            // and the list is hidden, otherwise the reverse.
            bool hasData = adapter.HasData();
            emptyMessage.Visibility = hasData ? ViewStates.Gone : ViewStates.Visible;
            recyclerView.Visibility = hasData ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
