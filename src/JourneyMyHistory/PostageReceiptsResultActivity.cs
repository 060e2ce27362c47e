/*
 * Shows one paper receipt in one of two modes, chosen by whether a saved receipt was loaded from
 * the database. In the new-photo mode, the photo's file path comes from the stream extra's Uri;
 * Save stores the photo under the entered name, while Retake and Back discard it. In the saved
 * mode the edit controls are hidden and the toolbar offers Delete. Each way out sets static flags
 * on MyHistoryActivity before finishing, which is how that screen learns what happened.
 */
using System;
using System.IO;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyMyHistory
{
    /// <summary>
    /// A paper receipt. With Intent.ExtraStream (the file of a photo just taken) the user names and
    /// saves it, or takes it again; with model_id_key a saved receipt is shown and can be deleted.
    /// The outcome reaches the purchase history through its static flags.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class PostageReceiptsResultActivity : BaseActivity
    {
        public const string ModelIdKey = "model_id_key";

        /// <summary>
        /// One database helper serves loading, inserting and deleting.
        /// </summary>
        private readonly SqlMyProofsOfPosting sqlMyProofsOfPosting = new SqlMyProofsOfPosting();
        private string photoPath;
        private MyProofsOfPostingModel receipt;
        private EditTextPrimary receiptName;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.PurchaseHistory;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_postage_receipts_result);

            // The Uri's Path is used as a file path; it is null when there is no stream extra.
            photoPath = (Intent.GetParcelableExtra(Android.Content.Intent.ExtraStream) as Android.Net.Uri)?.Path;
            if (IntentHelper.ContainsKey(Intent, ModelIdKey))
            {
                // The default of 0 is never used, because the key is checked first.
                receipt = sqlMyProofsOfPosting.GetItem(Intent.GetIntExtra(ModelIdKey, 0));
            }

            var toolbar = new CustomToolbar(this, StringResource.paper_receipts, onBackClick: OnBackClicked);
            footer = new Footer(this, thisViewType);

            receiptName = FindViewById<EditTextPrimary>(Resource.Id.et_receipt_name);
            var nameText = FindViewById<TextviewPrimary>(Resource.Id.tv_receipt_name);
            var dateText = FindViewById<TextviewPrimary>(Resource.Id.tv_receipt_date);
            var saveButton = FindViewById<ButtonPrimary>(Resource.Id.button_save_receipt);
            var retakeButton = FindViewById<ButtonSecondary>(Resource.Id.button_retake_photo);

            // A saved receipt's image comes from the database helper; a new receipt's image is the
            // photo file itself.
            string imagePath = receipt != null ? SqlMyProofsOfPosting.GetImagePath(this, receipt) : photoPath;
            // File.Exists is false for a null or missing path, so the image view is left empty
            // rather than failing.
            if (File.Exists(imagePath))
            {
                var bytes = File.ReadAllBytes(imagePath);
                // The whole file is read into memory and decoded at full size.
                FindViewById<ImageView>(Resource.Id.iv_receipt_photo).SetImageBitmap(BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length));
            }

            if (receipt != null)
            {
                FontHelper.SetStyle(this, nameText, receipt.Name, FontSizeType.Font16, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
                FontHelper.SetStyle(this, dateText, MyHistoryHelper.GetDatePostageCreatedOn(receipt.TimeStamp), FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
                receiptName.Visibility = ViewStates.Gone;
                saveButton.Visibility = ViewStates.Gone;
                retakeButton.Visibility = ViewStates.Gone;
                toolbar.tv_delete.Text = StringResource.delete;
                toolbar.tv_delete.Visibility = ViewStates.Visible;
                toolbar.tv_delete.Click += DeleteClick;
                // Returning here leaves the save and retake buttons without handlers in the saved
                // mode.
                return;
            }

            nameText.Visibility = ViewStates.Gone;
            dateText.Visibility = ViewStates.Gone;
            receiptName.Hint = StringResource.name_your_receipt;
            saveButton.Text = StringResource.save;
            saveButton.Click += SaveClick;
            retakeButton.Text = StringResource.retake_photo;
            // Retake returns with HasProofOfPostingPhotoTaken set to true, so the history opens
            // the camera again.
            retakeButton.Click += (s, e) => ReturnToHistory(retake: true);
        }

        /// <summary>
        /// Back from a new photo discards it; the history then does not open the camera again.
        /// </summary>
        public override void OnBackClicked()
        {
            if (receipt == null)
            {
                ReturnToHistory(retake: false);
                return;
            }
            base.OnBackClicked();
        }

        private void ReturnToHistory(bool retake)
        {
            // Both flags are set on every return through here, whether or not the user retakes.
            MyHistoryActivity.HasNavigatedBackFromResults = true;
            MyHistoryActivity.HasProofOfPostingPhotoTaken = retake;
            TransitionHelper.Finish(this);
        }

        private void SaveClick(object sender, EventArgs e)
        {
            // A name made only of spaces trims to empty and is refused.
            string name = receiptName.Text?.Trim();
            if (string.IsNullOrEmpty(name))
            {
                TooltipDialog.ShowOkDialog(this, null, StringResource.please_enter_a_name_for_your_receipt);
                return;
            }
            // The photo file must still exist at save time; otherwise nothing is stored.
            if (!File.Exists(photoPath))
            {
                TooltipDialog.ShowOkDialog(this, null, StringResource.sorry_there_was_a_problem_);
                return;
            }
            TealiumHelper.TrackEvent(Application, TealiumViewType.PurchaseHistory.SaveEvent);
            // The flag is set only after the insert;
            // PostageReceiptsContainerFragment.UploadPhotoProcess clears it when it reloads the
            // list.
            sqlMyProofsOfPosting.Insert(this, name, photoPath);
            MyHistoryActivity.HasUploadedProofOfPostagePhoto = true;
            ReturnToHistory(retake: false);
        }

        private void DeleteClick(object sender, EventArgs e)
        {
            var dialog = new TooltipDialog(this, StringResource.delete, StringResource.are_you_sure_you_want_to_delete_this_receipt);
            dialog.AddPositiveButton(this, StringResource.delete, () =>
            {
                // receipt is non-null here, because Delete is wired only in the saved mode.
                sqlMyProofsOfPosting.Delete(this, receipt.Id);
                MyHistoryActivity.HasDeletedPaperReceipt = true;
                // Finishing directly skips ReturnToHistory, so HasNavigatedBackFromResults and
                // HasProofOfPostingPhotoTaken are left as they were.
                TransitionHelper.Finish(this);
            });
            dialog.AddNegativeButton(this, StringResource.cancel);
            dialog.Show();
        }
    }
}
