// Stand-in for the Android platform: android.content.res.ColorStateList.
using Android.Graphics;

namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
        private readonly int[][] states;
        private readonly int[] colors;

        public ColorStateList(int[][] states, int[] colors)
        {
            this.states = states;
            this.colors = colors;
        }

        /// <summary>
        /// Takes the last colour here; Android takes the empty state set's colour, else the first.
        /// </summary>
        public int DefaultColor => colors.Length > 0 ? colors[colors.Length - 1] : 0;

        public static ColorStateList ValueOf(Color color) => new(new[] { new int[0] }, new int[] { color.ToArgb() });
    }
}
