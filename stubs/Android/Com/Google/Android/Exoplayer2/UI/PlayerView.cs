// Stand-in for ExoPlayer's UI: the view a player shows its video in.
using Android.Content;
using Android.Util;

namespace Com.Google.Android.Exoplayer2.UI
{
    public class PlayerView : global::Android.Widget.FrameLayout
    {
        public PlayerView(Context context) : base(context) { }

        public PlayerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IPlayer Player { get; set; }
    }
}
