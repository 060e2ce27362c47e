namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
	using System;

	using Android.Views;
	using Android.Widget;
	using Java.Lang;

	/// <summary>
	/// Drop down click listener.
	/// </summary>
	public class DropDownClickListener : Java.Lang.Object, AdapterView.IOnItemClickListener
    {
		/// <summary>
		/// Raises the on item selected event.
		/// </summary>
        public EventHandler<int> OnItemSelected;

		/// <summary>
		/// Raises the item click event.
		/// </summary>
		/// <param name="parent">Parent.</param>
		/// <param name="view">View.</param>
		/// <param name="position">Position.</param>
		/// <param name="id">Identifier.</param>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // Passes only the row position, so handlers must map it back to the adapter's data
            // themselves; nothing is raised when no handler is attached.
            OnItemSelected?.Invoke(this, position);
        }
    }
}
