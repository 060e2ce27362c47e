// Stand-in for Play Core's in-app review: the review flow is available and completes (shown as a "[review]" line).
using Android.App;
using Android.Content;
using Xamarin.Google.Android.Play.Core.Tasks;

namespace Xamarin.Google.Android.Play.Core.Review
{
    public class ReviewInfo : Java.Lang.Object
    {
    }

    public interface IReviewManager
    {
        Task RequestReviewFlow();

        Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo);
    }

    public static class ReviewManagerFactory
    {
        public static IReviewManager Create(Context context) => new StandInReviewManager();

        private sealed class StandInReviewManager : Java.Lang.Object, IReviewManager
        {
            public Task RequestReviewFlow() => new(new ReviewInfo());

            public Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo)
            {
                // This stub always records a shown review, whereas Play may skip the dialog yet
                // still report success.
                StandIn.Screen.AddLine("review", "in-app review shown");
                return new Task(null);
            }
        }
    }
}
