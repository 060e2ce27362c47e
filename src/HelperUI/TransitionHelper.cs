/*
 * Starts and finishes activities, attaches the footer view type as an extra and applies a matching
 * pair of enter and exit animations. Most start methods store the footer type's enum name, set any
 * launch flags and start the activity. Only after that do they call SetStartTransition, because a
 * pending-transition override applies to the start or finish just requested. Finish uses
 * SetEndTransition. Leaving animType at None turns animation off; it does not keep the system
 * default.
 */
using Android.App;
using Android.Content;
using Library.SelveTor.Portable.Enums;
using SelveTor.Droid.Enums;

namespace SelveTor.Droid.HelperUI
{
    internal class TransitionHelper
    {
        /// <summary>
        /// Extra key for the footer type's enum name; receivers must read the extra with this same
        /// key.
        /// </summary>
        public static string KeyFooterViewType = "key_footer_view_type";

        public static void StartActivity(Activity activity, Intent intent,
            FooterViewType viewType = FooterViewType.None,
            TransitionAnimationType animType = TransitionAnimationType.None)
        {
            // Written even for None, so the receiver always finds the extra.
            intent.PutExtra(KeyFooterViewType, viewType.ToString());
            activity.StartActivity(intent);
            SetStartTransition(activity, animType);
        }

        public static void StartActivity<T>(Activity activity,
            FooterViewType viewType = FooterViewType.None,
            TransitionAnimationType animType = TransitionAnimationType.None)
        {
            Intent intent = new Intent(activity, typeof(T));
            intent.PutExtra(KeyFooterViewType, viewType.ToString());
            activity.StartActivity(intent);
            SetStartTransition(activity, animType);
        }

        public static void StartActivityForResult(Activity activity, Intent intent, int requestCode,
            FooterViewType viewType = FooterViewType.None,
            TransitionAnimationType animType = TransitionAnimationType.None)
        {
            intent.PutExtra(KeyFooterViewType, viewType.ToString());
            activity.StartActivityForResult(intent, requestCode);
            SetStartTransition(activity, animType);
        }

        public static void StartActivityClearSingleTop<T>(Activity activity,
            FooterViewType viewType = FooterViewType.None,
            TransitionAnimationType animType = TransitionAnimationType.None)
        {
            Intent intent = new Intent(activity, typeof(T));
            intent.PutExtra(KeyFooterViewType, viewType.ToString());
            // SetFlags replaces any flags already on the intent. ClearTop with SingleTop reuses an
            // existing instance of T in the task: the activities above it are finished and it gets
            // the intent instead of a new instance being created.
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            activity.StartActivity(intent);
            SetStartTransition(activity, animType);
        }

        public static void StartActivityNewTask<T>(Activity activity,
            FooterViewType viewType = FooterViewType.None,
            TransitionAnimationType animType = TransitionAnimationType.None)
        {
            Intent intent = new Intent(activity, typeof(T));
            intent.PutExtra(KeyFooterViewType, viewType.ToString());
            // NoAnimation stops the system start animation; SetStartTransition is still called
            // afterwards.
            intent.SetFlags(ActivityFlags.NoAnimation | ActivityFlags.ClearTop | ActivityFlags.NewTask);
            activity.StartActivity(intent);
            SetStartTransition(activity, animType);
        }

        /// <summary>
        /// Unlike the other start methods, this one writes no footer extra. It sets the current
        /// activity's result to the given code, with the new intent as its data, before starting T.
        /// </summary>
        public static void StartActivityClearSingleTop<T>(Activity activity, Result result,
            TransitionAnimationType animType = TransitionAnimationType.None)
        {
            Intent intent = new Intent(activity,
                typeof(T));
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            activity.SetResult(result, intent);
            activity.StartActivity(intent);
            SetStartTransition(activity, animType);
        }

        public static void StartActivityClearSingleTop(Activity activity, Intent intent,
            FooterViewType viewType = FooterViewType.None,
            TransitionAnimationType animType = TransitionAnimationType.None)
        {
            intent.PutExtra(KeyFooterViewType, viewType.ToString());
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            activity.StartActivity(intent);
            SetStartTransition(activity, animType);
        }

        /// <summary>
        /// Finish is skipped if the activity is already finishing, but the end transition is
        /// applied either way.
        /// </summary>
        public static void Finish(Activity activity, TransitionAnimationType animType = TransitionAnimationType.None)
        {
            if (!activity.IsFinishing)
            {
                activity.Finish();
            }

            SetEndTransition(activity, animType);
        }

        /// <summary>
        /// SlideLeftRight moves the new screen in from the right and the old one out to the left.
        /// None passes 0 for both animations, which turns them off. Values not listed leave the
        /// system default.
        /// </summary>
        private static void SetStartTransition(Activity activity, TransitionAnimationType animationType)
        {
            switch (animationType)
            {
                case TransitionAnimationType.SlideLeftRight:
                    activity.OverridePendingTransition(Resource.Animation.activity_slide_right_in,
                        Resource.Animation.activity_slide_left_out);
                    break;
                case TransitionAnimationType.SlideUpDown:
                    activity.OverridePendingTransition(Resource.Animation.activity_slide_up_in,
                        Resource.Animation.activity_slide_down_out);
                    break;
                case TransitionAnimationType.Fade:
                    activity.OverridePendingTransition(Resource.Animation.activity_fade_in,
                        Resource.Animation.activity_fade_out);
                    break;
                case TransitionAnimationType.None:
                    activity.OverridePendingTransition(0, 0);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only SlideLeftRight differs from the start transition: it plays the reverse direction on
        /// close. SlideUpDown and Fade use the same resources as when opening.
        /// </summary>
        private static void SetEndTransition(Activity activity, TransitionAnimationType animationType)
        {
            switch (animationType)
            {
                case TransitionAnimationType.SlideLeftRight:
                    activity.OverridePendingTransition(Resource.Animation.activity_slide_left_in,
                        Resource.Animation.activity_slide_right_out);
                    break;
                case TransitionAnimationType.SlideUpDown:
                    activity.OverridePendingTransition(Resource.Animation.activity_slide_up_in,
                        Resource.Animation.activity_slide_down_out);
                    break;
                case TransitionAnimationType.Fade:
                    activity.OverridePendingTransition(Resource.Animation.activity_fade_in,
                        Resource.Animation.activity_fade_out);
                    break;
                case TransitionAnimationType.None:
                    activity.OverridePendingTransition(0, 0);
                    break;
                default:
                    break;
            }
        }
    }
}
