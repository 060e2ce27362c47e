/*
 * Holds the four onboarding pages for tracking an item. Each page is an OnboardingModel with a
 * title, message, image and the same text and background colours. Some messages are inline
 * literals that mix <br/> markup with \r\n breaks, while others come from StringResource. Only the
 * last page sets BoldMessage, a footnote on which services it covers.
 */
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;
using Resource = SelveTor.Droid.Resource;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    class TrackAnItemDataClass
    {
        /// <summary>
        /// readonly only stops the field from being reassigned. The array entries and their
        /// properties can still be changed by callers.
        /// </summary>
        public readonly OnboardingModel[] data = new[] { new OnboardingModel() {  Title = StringResource.stay_up_to_date_with_all_,
           Message = "We’ll keep you up to date and give you a delivery ETA as soon as possible for your tracked items. \n<br/><br/> When you have tracked items arriving today, they’ll show in the banner at the top of your app home screen.",
            Image = Resource.Drawable.onboarding_update_etap, TextColor = ColorHelper.WarmRedHexB70D12, BackgroundColor = ColorHelper.TintOrangeHexFFBD80 },

          new OnboardingModel() { Title = StringResource.scan_labels_and_ ,
           Message = "Easily track a parcel you’re sending by scanning the barcode on the label, or you can scan the tracking number on the receipt after you have sent it.\r\n\r\nSimply tap the camera iTag icon in the tracking field.",
            Image = Resource.Drawable.onboarding_itag, TextColor = ColorHelper.WarmRedHexB70D12, BackgroundColor = ColorHelper.TintOrangeHexFFBD80  },

          new OnboardingModel() { Title = StringResource.well_tell_you_if_an_,
           Message = "When a retailer or sender tells us they’ve sent an item to you, we’ll match your email address and automatically add it to your tracked items. \r\n\r\nLook out for this icon \" iTag \" on your app home screen to see if we’ve got any new items on their way to you.",
           Image = Resource.Drawable.onboarding_matching, TextColor = ColorHelper.WarmRedHexB70D12, BackgroundColor = ColorHelper.TintOrangeHexFFBD80 },

            new OnboardingModel() { Title = StringResource.not_going_to_be_in_change_,
           Message =StringResource.youll_have_the_choice_to_,
            BoldMessage= "*Available for Tracked 24, Tracked 48 and Special Delivery Guaranteed items only.",
            Image = Resource.Drawable.onboarding_preferences, TextColor = ColorHelper.WarmRedHexB70D12, BackgroundColor = ColorHelper.TintOrangeHexFFBD80 }
        };

    }
}
