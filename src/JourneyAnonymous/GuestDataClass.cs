/*
 * Defines the fixed content of five onboarding pages for guest users. Each page pairs a title and
 * a message string resource with a small and a large drawable and a text and background colour.
 */
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;

namespace SelveTor.Droid.JourneyAnonymous
{
    internal class GuestDataClass
    {
        /// <summary>
        /// The field is public and readonly, so the array reference cannot be replaced. The array's
        /// elements and their properties can still be changed by any code holding an instance.
        /// </summary>
        public readonly OnboardingModel[] data = new OnboardingModel[]
		{
				new OnboardingModel()
				{
					// Colours are set per entry. The first three pages share warm red text on
					// different tints, the fourth uses grey on blue, and the last uses white text
					// on bright red.
					Title = StringResource.tell_us_your_delivery_preferences,
					Message = StringResource.let_us_know_where_youd_like_your_parcels_left_guest_android,
					Image = Resource.Drawable.ic_deliver_to_neighbour,
					ImageLarge = Resource.Drawable.ic_deliver_to_neighbour_large,
					TextColor = ColorHelper.WarmRedHexB70D12,
					BackgroundColor = ColorHelper.TintYellowHexFEEB87
				},
				new OnboardingModel()
				{
					Title = StringResource.personalised_tracking,
					Message = StringResource.without_you_having_to_ask_,
					Image = Resource.Drawable.ic_personalised_tracking,
					ImageLarge = Resource.Drawable.ic_personalised_tracking_large,
					TextColor = ColorHelper.WarmRedHexB70D12,
					BackgroundColor = ColorHelper.TintOrangeHexFFBD80
				},
				new OnboardingModel()
				{
					Title = StringResource.send_all_your_items,
					Message = StringResource.simply_tell_us_the_size_guest_android,
					Image = Resource.Drawable.ic_onboard_sending,
					ImageLarge = Resource.Drawable.ic_record_delivery,
					TextColor = ColorHelper.WarmRedHexB70D12,
					BackgroundColor = ColorHelper.TintPinkHexF9CFD6
				},
				new OnboardingModel()
				{
					Title = StringResource.arrange_a_parcel_collection,
					Message = StringResource.you_read_that_right_android,
					Image = Resource.Drawable.ic_arrange_a_parcel_collection,
					ImageLarge = Resource.Drawable.ic_your_parcels_available,
					TextColor = ColorHelper.RMGreyHex404044,
					BackgroundColor = ColorHelper.TintBlueHex72C1E1
				},
				new OnboardingModel()
				{
					Title = StringResource.find_local_selvetor_,
					Message = StringResource.find_your_nearest_postbox_,
					Image = Resource.Drawable.ic_find_local_post_office,
					ImageLarge = Resource.Drawable.ic_find_local_postbox,
					TextColor = ColorHelper.WhiteHexFFFFFF,
					BackgroundColor = ColorHelper.BrightRedHexE63338
				}
		};

    }
}
