// Stand-in for the Android platform: android.graphics.Point (added with the Maps stand-in, whose Projection uses it).
namespace Android.Graphics
{
    public class Point : Java.Lang.Object
    {
        public int X;
        public int Y;

        public Point() { }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public override string ToString() => $"Point({X}, {Y})";
    }
}
