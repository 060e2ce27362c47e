/*
 * Holds the fixed onboarding content: four cards, each with a title, a message, a large image and
 * a background colour, with Image left at 0. Array order is the page order. The field is readonly
 * but its elements are not, and each new instance builds its own array.
 */
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Models;
using SelveTor.Droid.Interface;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.JourneyAnonymous
{
	class OnboardingDataClass
	{
		public readonly OnboardingModel[] data = new OnboardingModel[] {
			new OnboardingModel {
				Title = StringResource.tell_us_your_delivery_preferences,
				Message = StringResource.let_us_know_where_youd_like_your_parcels_left_onboarding_android,
				Image = 0,
				ImageLarge = Resource.Drawable.img_preference,
				BackgroundColor = ColorHelper.TintYellowHexFEEB87
			},
			new OnboardingModel{
				Title = StringResource.personalised_tracking,
				Message = StringResource.without_you_having_to_ask_we_ll_tell_you_,
				Image = 0,
				ImageLarge = Resource.Drawable.img_tracking,
				BackgroundColor = ColorHelper.TintOrangeHexFFBD80
			},
			new OnboardingModel{
				Title = StringResource.arrange_a_collection_from_,
				Message = StringResource.you_read_that_right_android,
				Image = 0,
				ImageLarge = Resource.Drawable.img_collection,
				BackgroundColor = ColorHelper.TintBlueHex72C1E1
			},
			new OnboardingModel
			{
				Title = StringResource.and_it_doesnt_end_there,
				Message = StringResource.send_all_your_items_onboarding_android,
				Image = 0,
				ImageLarge = Resource.Drawable.img_send,
				BackgroundColor = ColorHelper.TintPinkHexF9CFD6
			}
			};
	}
}
