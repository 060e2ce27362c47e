namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
    using System;

    using Android.Content;
    using Android.Views;
    using Android.Widget;

    using Library.SelveTor.Shared.Helper;

    using SelveTor.Droid.CustomWidgets;
    using SelveTor.Droid.HelperUI;

    using Library.SelveTor.Portable.Enums;

    /// <summary>
    /// Drop down list adapter.
    /// </summary>
    public class DropDownListAdapter : ArrayAdapter<String>
    {
        #region FIELDS

        /// <summary>
        /// The context.
        /// </summary>
        private Context context;

        /// <summary>
        /// The data.
        /// </summary>
        private String[] data;

        /// <summary>
        /// The resource identifier.
        /// </summary>
        private int resourceId;

        #endregion

        #region CONSTRUCTORS

		/// <summary>
		/// Initializes a new instance of the <see cref="T:DropDownListAdapter"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="resource">Resource.</param>
		/// <param name="objects">Objects.</param>
        public DropDownListAdapter(Context context, int resource, String[] objects) : base(context, resource, objects)
        {
            // The context and layout id are kept so GetView can inflate rows with the same layout
            // the base adapter was built with.
            this.context = context;
            this.resourceId = resource;
            this.data = objects;
        }

        #endregion

        #region OVERRIDE METHODS

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <returns>The view.</returns>
        /// <param name="position">Position.</param>
        /// <param name="convertView">Convert view.</param>
        /// <param name="parent">Parent.</param>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            // Recycled rows are reused as they are and only their text is restyled, so every row
            // must use the layout that holds textview_option.
            if (view == null)
            {
                view = LayoutInflater.From(this.context).Inflate(this.resourceId, parent, false);
            }

            // Reads the array passed in at construction, so items added to the adapter later are
            // not shown here and position must stay within that array.
            var option = data[position];
            var textview = view.FindViewById<TextviewPrimary>(Resource.Id.textview_option);
            FontHelper.SetStyle(this.context, textview, option, FontSizeType.MooliLarge, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            return view;
        }

        #endregion
    }
}
