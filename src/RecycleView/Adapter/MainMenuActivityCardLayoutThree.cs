/*
 * Gives the third-style main-menu card its fonts and colours once, when the holder is created.
 */
using Android.Views;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.ViewHolder;

namespace SelveTor.Droid.RecycleView.Adapter
{
	public class MainMenuActivityCardLayoutThree : MainMenuCardViewHolder
	{
		public MainMenuActivityCardLayoutThree(View itemView) : base(itemView)
		{
			// The text is empty here and binding fills it in later, so the title and description
			// keep this 16 medium and 14 regular styling. The null-conditional skips styling when
			// itemView is null.
			itemView?.Context.SetStyle(Title, 
                string.Empty,
                Library.SelveTor.Portable.Enums.FontSizeType.Font16, 
                Library.SelveTor.Portable.Enums.FontFaceType.Medium,
                ColorHelper.BlackHex2A2A2D,
                null,
                false);
            
            itemView?.Context.SetStyle(Description, 
                string.Empty,
                Library.SelveTor.Portable.Enums.FontSizeType.Font14, 
                Library.SelveTor.Portable.Enums.FontFaceType.Regular,
                ColorHelper.RMGreyHex333333,
                null,
                false);
		}
	}
}
