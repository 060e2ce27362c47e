// Stand-in for ExoPlayer (Com.Google.Android.Exoplayer2): a player that "plays" its media at once and reports it
// ended (recorded in Played).
using System.Collections.Generic;
using Android.Content;

namespace Com.Google.Android.Exoplayer2
{
    public class MediaItem : Java.Lang.Object
    {
        private MediaItem(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }

        public static MediaItem FromUri(string uri) => new(uri);

        public static MediaItem FromUri(global::Android.Net.Uri uri) => new(uri?.ToString());
    }

    public class SimpleExoPlayer : Java.Lang.Object
    {
        public const int StateIdle = 1;
        public const int StateBuffering = 2;
        public const int StateReady = 3;
        public const int StateEnded = 4;

        /// <summary>Every media the stand-in's players played to the end.</summary>
        public static List<string> Played { get; } = new();

        public SimpleExoPlayer(Context context) { }

        public MediaItem MediaItem { get; private set; }

        public int PlaybackState { get; private set; } = StateIdle;

        public bool PlayWhenReady { get; set; }

        public float Volume { get; set; } = 1f;

        public bool IsPlaying => false;

        public void SetMediaItem(MediaItem mediaItem) => MediaItem = mediaItem;

        public void Prepare()
        {
            PlaybackState = StateReady;
            if (PlayWhenReady)
            {
                Play();
            }
        }

        public void Play()
        {
            if (MediaItem != null)
            {
                Played.Add(MediaItem.Uri);
                StandIn.Screen.AddLine("video", "played " + MediaItem.Uri);
            }
            PlaybackState = StateEnded;
        }

        public void Stop() => PlaybackState = StateIdle;

        public void Release() => PlaybackState = StateIdle;

        public class Builder : Java.Lang.Object
        {
            private readonly Context context;

            public Builder(Context context)
            {
                this.context = context;
            }

            public SimpleExoPlayer Build() => new(context);
        }
    }
}
