/*
 * Supplies the onboarding pages for sending an item. Each page pairs a localised title and message
 * from StringResource with a drawable identifier, and all four use the same pink background.
 */
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;

namespace SelveTor.Droid.JourneyAnonymous
{
    class SendAnItemDataClass
    {
        /// <summary>
        /// Each instance builds its own four-entry array; readonly only stops the field from being
        /// reassigned, so the entries and their properties can still be changed by callers.
        /// </summary>
        public readonly OnboardingModel[] data =
        {
            new OnboardingModel()
            {
                Title = StringResource.buy_postage_in_minutes,
                Message = StringResource.tell_us_the_size_of_your_item_android,
                Image = 2131231261,
                BackgroundColor = ColorHelper.TintPinkHexF9CFD6
            },
            new OnboardingModel()
            {
                Title = StringResource.arrange_a_collection_from_,
                Message = StringResource.we_can_collect_from_your_doorstep_android,
                Image = 2131231097,
                BackgroundColor = ColorHelper.TintPinkHexF9CFD6
            },
            new OnboardingModel()
            {
                Title = StringResource.or_print_yourself_,
                Message = StringResource.if_you_rather_drop_off_android,
                Image = 2131231263,
                BackgroundColor = ColorHelper.TintPinkHexF9CFD6
            },
            new OnboardingModel()
            {
                Title = StringResource.add_proof_of_posting,
                Message = StringResource.need_proof_of_posting_android,
                Image = 2131231264,
                BackgroundColor = ColorHelper.TintPinkHexF9CFD6
            }
        };
    }
}
