// Stand-in for the Android platform: android.widget's list adapters, AdapterView and AutoCompleteTextView (whose
// drop-down the device picks from with SetListSelection + PerformCompletion).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        private readonly List<Action> observers = new();

        public abstract int Count { get; }

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual long GetItemId(int position) => position;

        public void NotifyDataSetChanged()
        {
            foreach (var o in observers.ToArray())
            {
                o();
            }
        }

        internal void Observe(Action onChanged) => observers.Add(onChanged);
    }

    public class ArrayAdapter : BaseAdapter
    {
        private protected readonly Context context;
        private protected readonly int resource;
        private protected readonly List<object> items;

        public ArrayAdapter(Context context, int resource, System.Collections.IEnumerable objects)
        {
            this.context = context;
            this.resource = resource;
            // The items are copied into a new list, so later changes to the caller's list or array
            // are not seen here; Android's ArrayAdapter keeps the list it was given.
            items = objects?.Cast<object>().ToList() ?? new List<object>();
        }

        public Context Context => context;

        internal string ItemText(int position) => items[position]?.ToString();

        public override int Count => items.Count;

        /// <summary>Inflates the row layout and shows the item's text in it (the row itself or its first TextView).</summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
            // This also finds a TextView nested inside the row and leaves a row with none
            // unchanged, while Android casts the row itself to TextView and throws
            // IllegalStateException when it is not one.
            var text = view as TextView ?? FirstTextView(view);
            if (text != null)
            {
                text.Text = items[position]?.ToString();
            }
            return view;
        }

        private static TextView FirstTextView(View v)
        {
            if (v is TextView t)
            {
                return t;
            }
            for (int i = 0; v is ViewGroup g && i < g.ChildCount; i++)
            {
                if (FirstTextView(g.GetChildAt(i)) is TextView found)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, objects) { }

        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, objects) { }

        public T GetItem(int position) => (T)items[position];
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public interface IOnItemClickListener
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }
    }

    public class AutoCompleteTextView : EditText
    {
        private IListAdapter adapter;
        private int listSelection = -1;

        public AutoCompleteTextView(Context context) : base(context) { }

        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }

        protected AutoCompleteTextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IListAdapter Adapter
        {
            get => adapter;
            set => adapter = value;
        }

        public void SetAdapter(IListAdapter adapter) => Adapter = adapter;

        public AdapterView.IOnItemClickListener OnItemClickListener { get; set; }

        public int Threshold { get; set; } = 2;

        public void SetText(string text, bool filter) => Text = text;

        public void SetListSelection(int position) => listSelection = position;

        /// <summary>Picks the selected drop-down row: its text goes into the field, then the item-click listener runs.</summary>
        public void PerformCompletion()
        {
            if (adapter == null || listSelection < 0 || listSelection >= adapter.Count)
            {
                return;
            }
            int position = listSelection;
            var row = adapter.GetView(position, null, new FrameLayout(Context));
            string text = adapter is ArrayAdapter a ? a.ItemText(position) : (row as TextView)?.Text;
            Text = text;
            // The listener gets null as its AdapterView and the position as its id; Android passes
            // the drop-down's list view and the item id.
            OnItemClickListener?.OnItemClick(null, row, position, position);
        }
    }
}
