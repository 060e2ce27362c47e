/*
 * Supplies the barcoded stamps onboarding pages, each with a localised title and message, a
 * drawable identifier and the same dark pink background.
 */
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;

namespace SelveTor.Droid.JourneyAnonymous
{
    class BarcodedStampsDataClass
    {
        /// <summary>
        /// Each instance builds its own array; readonly only stops the field from being reassigned,
        /// so its entries can still be changed.
        /// </summary>
        public readonly OnboardingModel[] data =
        {
            new()
            {
                Title = StringResource.start_by_scanning_your_,
                Message = StringResource.were_trialing_our_great,
                Image = 2131231287,
                BackgroundColor = ColorHelper.TintDarkPinkHexD87889
            },
            new()
            {
                Title = StringResource.add_a_video_to_,
                Message = StringResource.you_can_add_a_video_,
                Image = 2131231288,
                BackgroundColor = ColorHelper.TintDarkPinkHexD87889
            },
            new()
            {
                Title = StringResource.drop_off_your_letter_at_a_postbox,
                Message = StringResource.youre_all_set_stick_,
                Image = 2131231289,
                BackgroundColor = ColorHelper.TintDarkPinkHexD87889
            }
        };
    }
}
