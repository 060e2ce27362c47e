/*
 * A carousel card holder that only forwards its view and click listener to CarouselViewHolder and
 * adds nothing of its own.
 */
using System;
using SelveTor.Droid.RecycleView.ViewHolder;
using Android.Views;

namespace SelveTor.Droid.RecycleView.Adapter
{
	public class MainMenuActivityCardLayoutOne : CarouselViewHolder
	{
		public MainMenuActivityCardLayoutOne(View itemView, Action<int> listener) : base(itemView, listener)
		{
		}
	}
}
