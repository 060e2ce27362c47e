// Stand-in for ExoPlayer (Com.Google.Android.Exoplayer2): a prepared player that plays when ready runs through
// buffering and ready to ended on the main loop (after VideoLengthMillis of the device's time); Played records it.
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

    public interface IPlayerListener
    {
        void OnPlaybackStateChanged(int playbackState);
    }

    public interface IPlayer
    {
        bool PlayWhenReady { get; set; }

        int PlaybackState { get; }
    }

    public class SimpleExoPlayer : Java.Lang.Object, IPlayer
    {
        public const int StateIdle = 1;
        public const int StateBuffering = 2;
        public const int StateReady = 3;
        public const int StateEnded = 4;

        /// <summary>Every media the stand-in's players played to the end.</summary>
        public static List<string> Played { get; } = new();

        private readonly List<IPlayerListener> listeners = new();
        private bool playWhenReady;

        public SimpleExoPlayer(Context context) { }

        /// <summary>How long every video plays, in the device's time.</summary>
        public static long VideoLengthMillis { get; set; }

        public MediaItem MediaItem { get; private set; }

        public int PlaybackState { get; private set; } = StateIdle;

        public bool PlayWhenReady
        {
            get => playWhenReady;
            set
            {
                // Setting this to false does not pause playback here: an end already posted by
                // Play still fires and records the video. ExoPlayer pauses playback when it is set
                // to false.
                playWhenReady = value;
                if (value && PlaybackState == StateReady)
                {
                    Play();
                }
            }
        }

        public bool IsPlaying { get; private set; }

        public void AddListener(IPlayerListener listener) => listeners.Add(listener);

        public void RemoveListener(IPlayerListener listener) => listeners.Remove(listener);

        public void SetMediaItem(MediaItem mediaItem) => MediaItem = mediaItem;

        public void Prepare()
        {
            if (MediaItem == null)
            {
                return;
            }
            // Nothing is loaded here. The player reaches ready on the main loop with no delay,
            // whereas ExoPlayer buffers the media first.
            SetState(StateBuffering);
            StandIn.MainLoop.Post(() =>
            {
                if (PlaybackState == StateBuffering)
                {
                    SetState(StateReady);
                    if (playWhenReady)
                    {
                        Play();
                    }
                }
            }, 0, this);
        }

        public void Play()
        {
            playWhenReady = true;
            if (PlaybackState != StateReady || IsPlaying)
            {
                return;
            }
            IsPlaying = true;
            StandIn.MainLoop.Post(() =>
            {
                if (!IsPlaying)
                {
                    return;
                }
                IsPlaying = false;
                Played.Add(MediaItem.Uri);
                StandIn.Screen.AddLine("video", "played " + MediaItem.Uri);
                SetState(StateEnded);
            }, VideoLengthMillis, this);
        }

        public void Stop()
        {
            IsPlaying = false;
            StandIn.MainLoop.Remove(this);
            SetState(StateIdle);
        }

        public void Release()
        {
            IsPlaying = false;
            StandIn.MainLoop.Remove(this);
            PlaybackState = StateIdle;
            listeners.Clear();
        }

        private void SetState(int state)
        {
            PlaybackState = state;
            foreach (var l in listeners.ToArray())
            {
                l.OnPlaybackStateChanged(state);
            }
        }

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
