/*
 * Lists the videos a sender can attach to a barcoded stamp, lets the sender select or watch one,
 * and then sends the chosen video's id. The list request starts in OnCreate, and its result
 * reaches the adapter through the PennyBlackMediasModel Success callback. The add request answers
 * through the PennyBlackMediaSearchModel callbacks, so the two responses are told apart by their
 * model type. SetChosenMedia and GoToPlayVideo are the public ways to set chosenMedia, and
 * retryAction is reassigned before each request, so the error dialog repeats the last request
 * sent.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.PennyBlack;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyPennyBlack
{
    /// <summary>
    /// The sender chooses the video the scanned stamp plays (the one chosen before, else the
    /// default, starts selected), may watch one first, and adds it to the stamp.
    /// </summary>
    [Activity]
    public class PB2AddVideoActivity : PBBaseActivity, INetworkAndHttpClient<PennyBlackMediasModel>, INetworkAndHttpClient<PennyBlackMediaSearchModel>
    {
        private PB2AddAVideoAdapter adapter;
        private ButtonPrimary btnAddVideo;
        private PennyBlackMedia chosenMedia;

        /// <summary>
        /// Read from the Intent only when the extra is present, otherwise null; the private setter
        /// leaves it read-only outside this class.
        /// </summary>
        public string PreviouslySelectedVideoId { get; private set; }

        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (IntentHelper.ContainsKey(Intent, BarcodedStampUpgradeActivity.KeyPreviouslySelectedVideoId))
            {
                PreviouslySelectedVideoId = Intent.GetStringExtra(BarcodedStampUpgradeActivity.KeyPreviouslySelectedVideoId);
                IntentHelper.ClearKey(Intent, BarcodedStampUpgradeActivity.KeyPreviouslySelectedVideoId);
            }

            SetContentView(Resource.Layout.pb2_add_video_layout);
            // The title is the option's text when PennyBlackManager supplies one, else the default
            // add-a-video string.
            new CustomToolbar(this, PennyBlackManager.Instance.AddVideoMessageOption?.Text ?? StringResource.add_a_video_message);
            footer = new Footer(this, thisViewType);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_description), StringResource.choose_a_video_for_your_recipient_, FontSizeType.Body1Regular, FontFaceType.Regular, ColorHelper.RMGreyHex4B4D50);

            adapter = new PB2AddAVideoAdapter(this);
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerview_add_a_video);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            recyclerView.SetAdapter(adapter);

            btnAddVideo = FindViewById<ButtonPrimary>(Resource.Id.btn_add_video);
            btnAddVideo.Text = StringResource.add_a_video_message;
            // Stays disabled until SetChosenMedia receives a non-null video.
            btnAddVideo.Enabled = false;
            btnAddVideo.Click += AddVideoClick;

            // Asks for the list with an empty string; if ConnectionManager is null, nothing is
            // requested.
            retryAction = () => ConnectionManager?.StartMedias(string.Empty);
            retryAction();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            btnAddVideo.Click -= AddVideoClick;
        }

        public void SetChosenMedia(PennyBlackMedia media)
        {
            chosenMedia = media;
            // Passing null clears the choice and disables the button again.
            btnAddVideo.Enabled = media != null;
        }

        public void GoToPlayVideo(PennyBlackMedia media)
        {
            // Watching a video also selects it, so on return from the player the Add button is
            // enabled for that video.
            SetChosenMedia(media);
            var data = AnalyticsHelper.CreateSenderViewedVideoData(media.Id, media.Title);
            SentryAnalyticsHelper.TrackEvent(data.Title, data.Data);
            var intent = new Intent(this, typeof(PB3VideoPlayerActivity));
            // The player screen reads this JSON back under KeySearchModel and falls back to an
            // empty model if it cannot.
            intent.PutExtra(PB3VideoPlayerActivity.KeySearchModel, JsonHelper.Serialize(new PennyBlackMediaSearchModel(media)));
            TransitionHelper.StartActivity(this, intent, thisViewType);
        }

        private void AddVideoClick(object sender, EventArgs e)
        {
            // The id is copied before the closure is built, so a retry from the error dialog sends
            // the same id even if the selection changes meanwhile.
            string mediaId = chosenMedia?.Id;
            retryAction = () => ConnectionManager?.StartAddMedia(mediaId);
            retryAction();
        }

        /// <summary>Leaving without adding a video is recorded with the video last chosen.</summary>
        public override void OnBackClicked()
        {
            // With nothing chosen, both values are null and the event is still sent.
            var data = AnalyticsHelper.CreateSenderAbortedSendData(chosenMedia?.Id, chosenMedia?.Title);
            SentryAnalyticsHelper.TrackEvent(data.Title, data.Data);
            base.OnBackClicked();
        }

        void INetworkAndHttpClient<PennyBlackMediasModel>.Success(PennyBlackMediasModel model)
        {
            // Handles only the list response; the adapter's content is updated from the model.
            adapter.UpdateList(model);
        }

        void INetworkAndHttpClient<PennyBlackMediasModel>.FailedNetwork(NetworkError model)
        {
            ShowErrorDialog(retryAction, true, true);
        }

        void INetworkAndHttpClient<PennyBlackMediaSearchModel>.Success(PennyBlackMediaSearchModel model)
        {
            // Handles only the add response; the screen finishes only after the user dismisses the
            // dialog.
            TooltipDialog.ShowOkDialog(this, null, StringResource.your_video_message_has_been_added_, () => TransitionHelper.Finish(this));
        }

        void INetworkAndHttpClient<PennyBlackMediaSearchModel>.FailedNetwork(NetworkError model)
        {
            // Repeats the add request like the list failure does, but with the second flag false.
            ShowErrorDialog(retryAction, false, true);
        }
    }
}
