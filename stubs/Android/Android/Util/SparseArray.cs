// Stand-in for the Android platform: android.util.SparseArray (added with the Mobile Vision stand-in, whose
// detections come in one), a map from int keys kept in key order.
using System.Collections.Generic;
using System.Linq;

namespace Android.Util
{
    public class SparseArray : Java.Lang.Object
    {
        private readonly SortedDictionary<int, Java.Lang.Object> items = new();

        public void Put(int key, Java.Lang.Object value) => items[key] = value;

        public Java.Lang.Object Get(int key) => items.TryGetValue(key, out var v) ? v : null;

        public int Size() => items.Count;

        public int KeyAt(int index) => items.Keys.ElementAt(index);

        public Java.Lang.Object ValueAt(int index) => items.Values.ElementAt(index);
    }
}
