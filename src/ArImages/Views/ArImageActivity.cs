/*
 * Runs AR special stamps once the camera permission is held. A reused or newly added
 * ArImageFragment reports its scene view, and the activity then listens to every scene frame. Each
 * newly tracked stamp image is mapped to a reference, its video path is fetched through
 * ArImageViewModel, and the video is played with ExoPlayer. When that video ends, the image's
 * player and anchors are torn down and the video-complete sheet is shown. The activity itself
 * observes all four view-model LiveData streams, and OnChanged dispatches on the type of the value
 * received.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using Com.Google.Android.Exoplayer2;
using Google.AR.Core;
using Google.AR.Sceneform;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.PennyBlack;
using SelveTor.Droid.ArImages.SceneForm.UX;
using SelveTor.Droid.ArImages.ViewModels;
using SelveTor.Droid.ArStamps.Views;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;

namespace SelveTor.Droid.ArImages.Views
{
    /// <summary>
    /// AR special stamps: the camera looks for the stamps' images; a recognised stamp plays its
    /// message where it lies, and when the video ends a sheet offers the next step (another stamp,
    /// the shop, or for guests log in or register). Guests may watch a limited number a day.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class ArImageActivity : BaseActivity, IObserver, Scene.IOnUpdateListener, ArFragment.OnViewCreatedListener
    {
        /// <summary>Set when a guest leaves the video sheet to log in: after logging in the user comes back here.</summary>
        public static bool BackClickToArImageActivity;

        /// <summary>
        /// OnRequestPermissionsResult ignores any other request code once the base call has run.
        /// </summary>
        private const int RequestCodeCameraPermission = 200;
        /// <summary>
        /// With this tag, AddArFragment finds a fragment that is already attached, for example
        /// after the activity is recreated, instead of adding a second one.
        /// </summary>
        private const string ArFragmentTag = "ArImageFragment";
        /// <summary>
        /// With this tag, ShowVideoComplete can see that the sheet is already open and not stack
        /// another.
        /// </summary>
        private const string VideoCompleteTag = "VideoComplete";

        private ArImageViewModel viewModel;
        private ArImageFragment arFragment;
        /// <summary>
        /// Keyed by image name. While an entry exists, its video is being looked up or played, so
        /// OnUpdate skips that image. The entry is removed when the lookup fails or the video ends.
        /// </summary>
        private readonly Dictionary<string, DetectedImage> detectedImages = new();

        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_ar_image);
            new CustomToolbar(this, StringResource.ar_special_stamps);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_ar_hint), StringResource.point_your_camera_at_an_ar_special_stamp, FontSizeType.Body1Regular, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            viewModel = new ViewModelProvider(this).Get(Java.Lang.Class.FromType(typeof(ArImageViewModel))) as ArImageViewModel;
            // All four streams use this activity as their observer, so their values all arrive in
            // OnChanged.
            viewModel.GetApiStatus().Observe(this, this);
            viewModel.GetThresholdData().Observe(this, this);
            viewModel.GetLimitStatus().Observe(this, this);
            viewModel.GetNavigationData().Observe(this, this);

            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) == Permission.Granted)
            {
                AddArFragment();
            }
            else
            {
                ActivityCompat.RequestPermissions(this, new[] { Manifest.Permission.Camera }, RequestCodeCameraPermission);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode != RequestCodeCameraPermission)
            {
                return;
            }
            // An empty grantResults, as from a cancelled request, counts as denied.
            if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                AddArFragment();
            }
            else
            {
                // Tapping OK on the denial dialog runs OnBackClicked, so the screen is left
                // without AR.
                TooltipDialog.ShowOkDialog(this, StringResource.permissions_denied, StringResource.please_enable_camera_permission, OnBackClicked);
            }
        }

        private void AddArFragment()
        {
            arFragment = SupportFragmentManager.FindFragmentByTag(ArFragmentTag) as ArImageFragment;
            if (arFragment == null)
            {
                arFragment = new ArImageFragment();
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fl_ar_fragment, arFragment, ArFragmentTag).Commit();
            }
            // The listener is set on both a reused and a new fragment.
            arFragment.setOnViewCreatedListener(this);
        }

        public void onViewCreated(ArSceneView arSceneView)
        {
            arSceneView.Scene.AddOnUpdateListener(this);
        }

        /// <summary>Each frame: a stamp image the camera starts tracking that is not playing yet gets its video.</summary>
        public void OnUpdate(FrameTime frameTime)
        {
            // The frame is null until the fragment has a running session, and frames are skipped
            // until then.
            var frame = arFragment?.GetArSceneView()?.ArFrame;
            if (frame == null)
            {
                return;
            }
            foreach (var trackable in frame.GetUpdatedTrackables(Java.Lang.Class.FromType(typeof(AugmentedImage))))
            {
                if (trackable is AugmentedImage image && image.TrackingState == TrackingState.Tracking && !detectedImages.ContainsKey(image.Name))
                {
                    // This is not awaited, but PlayStampVideoAsync stores the dictionary entry
                    // before its first await. The next frame therefore already sees the image in
                    // detectedImages and does not start a second lookup for it.
                    _ = PlayStampVideoAsync(image);
                }
            }
        }

        /// <summary>
        /// Only images mapped to a message in the app config play. A failed or refused lookup lets
        /// the image be recognised again later.
        /// </summary>
        private async Task PlayStampVideoAsync(AugmentedImage image)
        {
            // An unmapped image gets no entry, so it is mapped again on each later frame that
            // reports it as tracking.
            string reference = ImageNameToReferenceMapper.Map(image.Name);
            if (string.IsNullOrEmpty(reference))
            {
                return;
            }
            var detectedImage = new DetectedImage { ImageKey = image.Name };
            detectedImages[image.Name] = detectedImage;

            // A null response removes the entry with no dialog. An unsuccessful response removes
            // the entry and shows its ErrorMessage. In both cases the image can be picked up
            // again.
            var response = await viewModel.GetVideoPathAsync(reference, PreferencesHelper.GetInstallationId());
            if (response?.IsSuccess != true)
            {
                detectedImages.Remove(image.Name);
                if (response != null)
                {
                    TooltipDialog.ShowOkDialog(this, StringResource.oops, response.ErrorMessage);
                }
                return;
            }

            var data = AnalyticsHelper.CreateReceiverViewedVideoData(response.Id, response.Title);
            SentryAnalyticsHelper.TrackEvent(data.Title, data.Data);

            var scene = arFragment.GetArSceneView().Scene;
            // Both anchors are created at the image's centre pose and attached to the same scene.
            detectedImage.PlayAnchor = new AnchorNode(image.CreateAnchor(image.CenterPose));
            detectedImage.PlayAnchor.SetParent(scene);
            detectedImage.VideoScreenAnchor = new AnchorNode(image.CreateAnchor(image.CenterPose));
            detectedImage.VideoScreenAnchor.SetParent(scene);
            // Each detected image gets its own player. Because PlayWhenReady is set before
            // Prepare, playback starts as soon as the media is ready.
            detectedImage.Player = new SimpleExoPlayer.Builder(this).Build();
            detectedImage.Player.AddListener(new VideoEndedListener(() => OnVideoEnded(detectedImage)));
            detectedImage.Player.SetMediaItem(MediaItem.FromUri(response.VideoPath));
            detectedImage.Player.PlayWhenReady = true;
            detectedImage.Player.Prepare();
        }

        /// <summary>The stamp's video ended: it is taken out of the scene, so the stamp can be watched again.</summary>
        private void OnVideoEnded(DetectedImage detectedImage)
        {
            // Everything made for this image is released or detached before the entry is removed,
            // so the next detection starts clean.
            detectedImage.Player?.Release();
            detectedImage.PlayAnchor?.SetParent(null);
            detectedImage.VideoScreenAnchor?.SetParent(null);
            detectedImages.Remove(detectedImage.ImageKey);
            ShowVideoComplete();
        }

        private void ShowVideoComplete()
        {
            // The sheet is not shown while another one with the same tag is open, or while the
            // activity is finishing.
            if (SupportFragmentManager.FindFragmentByTag(VideoCompleteTag) == null && !IsFinishing)
            {
                new VideoCompleteFragment().Show(SupportFragmentManager, VideoCompleteTag);
            }
        }

        public void OnChanged(Java.Lang.Object p0)
        {
            switch (p0)
            {
                // This guarded case must come before the plain ApiStatusLiveData case, so that
                // only Start shows the loading dialog and every other status hides it.
                case ApiStatusLiveData status when status.ApiStatus == ApiCallStatus.Start:
                    ShowLoadingDialog();
                    break;
                case ApiStatusLiveData:
                    HideLoadingDialog();
                    break;
                case SimpleLiveData<int> remaining:
                    // remaining.Value is passed as format argument 0 of the guest-views string.
                    Toast.MakeText(this, string.Format(StringResource.you_have_0_guest_views_left_today, remaining.Value), ToastLength.Long).Show();
                    break;
                case BooleanLiveData { Value: true }:
                    ShowVideoComplete();
                    break;
                // Only a LogOut navigation event is handled here; other events fall through the
                // switch.
                case NavigationEventLiveData { Event: NavigationEvent.LogOut }:
                    LogUserOut(this);
                    break;
            }
        }

        protected override void OnDestroy()
        {
            // Players whose videos never ended are released here, because OnVideoEnded never ran
            // for them.
            foreach (var detectedImage in detectedImages.Values)
            {
                detectedImage.Player?.Release();
            }
            detectedImages.Clear();
            arFragment?.GetArSceneView()?.Scene.RemoveOnUpdateListener(this);
            base.OnDestroy();
        }

        /// <summary>Reports the end of a stamp's video.</summary>
        private sealed class VideoEndedListener : Java.Lang.Object, IPlayerListener
        {
            private readonly System.Action onEnded;

            public VideoEndedListener(System.Action onEnded)
            {
                this.onEnded = onEnded;
            }

            public void OnPlaybackStateChanged(int playbackState)
            {
                // Only the ended state triggers the callback; every other playback state is
                // ignored.
                if (playbackState == SimpleExoPlayer.StateEnded)
                {
                    onEnded();
                }
            }
        }
    }
}
