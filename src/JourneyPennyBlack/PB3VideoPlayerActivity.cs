/*
 * Plays one video in an ExoPlayer attached to the layout's PlayerView, using the model passed as
 * JSON by the add-video screen. PlayVideo obtains a token for the model's id and appends it to the
 * endpoint URL; it is also the retry action, so each retry builds a fresh player. Playback stops
 * on pause, and the player is released on destroy.
 */
using System.Security.Cryptography;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Com.Google.Android.Exoplayer2;
using Com.Google.Android.Exoplayer2.UI;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using SelveTor.Droid.Base;
using SelveTor.Droid.General;

namespace SelveTor.Droid.JourneyPennyBlack
{
    /// <summary>
    /// Plays a barcoded stamp's video (KeySearchModel: the video as JSON). The stream asks for the
    /// video token, made from the video's content key; without a token nothing plays and the
    /// error dialog offers to try again or leave.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class PB3VideoPlayerActivity : PBBaseActivity
    {
        public const string KeySearchModel = "KeySearchModel";

        private PennyBlackMediaSearchModel model;
        private PlayerView playerView;
        private SimpleExoPlayer player;

        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A missing or unreadable extra gives an empty model, so the model is never null here;
            // an empty model's null title falls back to the stamps string.
            model = JsonHelper.Deserialize<PennyBlackMediaSearchModel>(Intent.GetStringExtra(KeySearchModel)) ?? new PennyBlackMediaSearchModel();
            SetContentView(Resource.Layout.pb3_video_player_layout);
            new CustomToolbar(this, model.Title ?? StringResource.barcoded_stamps);
            playerView = FindViewById<PlayerView>(Resource.Id.player_view);

            retryAction = PlayVideo;
            PlayVideo();
        }

        private void PlayVideo()
        {
            string token;
            try
            {
                // Only a CryptographicException is caught here; it is reported and the error
                // dialog is shown before any player is built.
                token = GetToken(model.Id);
            }
            catch (CryptographicException ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(PlayVideo));
                ShowErrorDialog(retryAction);
                return;
            }

            // The previous player is released first, so a retry does not leave an earlier instance
            // running.
            player?.Release();
            player = new SimpleExoPlayer.Builder(this).Build();
            playerView.Player = player;
            // The token is added as a query parameter: an endpoint that already contains '?' gets
            // '&' plus the token, any other gets '?' plus the token.
            player.SetMediaItem(MediaItem.FromUri(model.EndpointUrl + (model.EndpointUrl.Contains('?') ? "&" : "?") + token));
            player.PlayWhenReady = true;
            player.Prepare();
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (player != null)
            {
                // Stops playback but keeps the player prepared; it is released only in OnDestroy
                // or by the next PlayVideo.
                player.PlayWhenReady = false;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            player?.Release();
            // Set to null so later null checks skip the released player.
            player = null;
        }
    }
}
