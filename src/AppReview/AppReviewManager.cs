/*
 * Decides when to ask the user for an app review and can send them to the Play Store listing. One
 * lazily created instance holds thresholds, which SetApiDefaultValues can replace from server
 * settings. It persists the first-launch date, the completed-story count and the last-reviewed
 * date through the Sql* record services. ShouldDialogBeShown combines the enabled flag, days since
 * first launch, the story count and days since the last review, while LaunchGoogleAppReview either
 * counts a finished story or opens the store at once. A one-shot timer and a completion listener
 * drive the in-app review flow, retrying while review info has not yet arrived.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.SqlLite;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using Xamarin.Google.Android.Play.Core.Review;
using Xamarin.Google.Android.Play.Core.Tasks;
using System;
using System.Timers;
using Autofac;
using Task = Xamarin.Google.Android.Play.Core.Tasks.Task;
using Timer = System.Timers.Timer;

namespace SelveTor.Droid.AppReview
{
    public class AppReviewManager
    {
        #region Variables

        #region Default values

        /// <summary>
        /// Defaults that hold until SetApiDefaultValues replaces the first three. The two delays
        /// are Timer intervals in milliseconds: a 2000 ms first wait, then up to three retries of
        /// 1000 ms each.
        /// </summary>
        private int minStoriesCompletionTimes = 2;
        private int minDaysInUseFirstTime = 2;
        private int minWaitDays = 120;
        private int delayPopUpDefaultTime = 2000;
        private int delayPopUpRetryTime = 1000;
        private int timerMaxRetries = 3;
        #endregion

        /// <summary>
        /// False until SetApiDefaultValues sets it, so neither StoryCompleted nor
        /// ShouldDialogBeShown can succeed before server settings arrive.
        /// </summary>
        bool IsEnabled;
        int timerCurrentRetry;
        int storiesCompleted;
        /// <summary>
        /// Starts at DateTime.MinValue, so the date check in StoryCompleted passes until
        /// LaunchReview sets this to now plus minWaitDays.
        /// </summary>
        DateTime minWaitDate;
        Activity _activity;
        ReviewInfo reviewInfo;
        Timer delayTimer;
        IReviewManager reviewManager;
        static AppReviewManager instance;
        Task requestReviewManager;
        ReviewInfoOnCompleteListener reviewInfoListener;

        SqlStoryCompletion storyCompletionService = new SqlStoryCompletion();
        SqlAppReviewDays appReviewMinDaysService = new SqlAppReviewDays();
        SqlAppReviewedDate _appReviewedDateService = new SqlAppReviewedDate();
        SqlAppReviewLaunchDate _appReviewLaunchDateService = new SqlAppReviewLaunchDate();
        #endregion

        #region Constructor
        /// <summary>
        /// Seeds only the records that are missing: a story count of 0 and the first-launch date.
        /// Records that already exist are left as they are.
        /// </summary>
        public void Init()
        {
            InitStoriesCompleteness();
            InitMinWaitDays();
        }

        #endregion

        #region Private

        private void InitStoriesCompleteness()
        {
            if (storyCompletionService == null)
                storyCompletionService = new SqlStoryCompletion();

            // When nothing is stored, 0 is written back, so later reads that call .Value on this
            // record, as UpdateStoryCompleted does with its flag set, find a value.
            int? completionStoriesResult = storyCompletionService.GetRecord();

            if (completionStoriesResult.HasValue)
            {
                storiesCompleted = completionStoriesResult.Value;
            }
            else
            {
                storiesCompleted = 0;
                storyCompletionService.Set(storiesCompleted);
            }
        }

        private void InitMinWaitDays()
        {
            if (_appReviewLaunchDateService == null)
                _appReviewLaunchDateService = new SqlAppReviewLaunchDate();

            AppReviewFirstLaunchDateModel appReviewFirstLaunchDateResult = _appReviewLaunchDateService.GetRecord();

            // The first-launch date is written once; MinValue counts as not stored. Later runs
            // keep it, so minDaysInUseFirstTime is counted from the first Init.
            if (appReviewFirstLaunchDateResult == null || appReviewFirstLaunchDateResult.Value == DateTime.MinValue)
            {
                DateTime firstLaunchDate = DateTime.Now;
                _appReviewLaunchDateService.Set(firstLaunchDate);
            }
        }

        /// <summary>
        /// The timer is one-shot (AutoReset false) and raises Elapsed on a thread-pool thread. The
        /// timer is stopped before LaunchReview decides whether to retry.
        /// </summary>
        private void DelayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            StopTimer();
            LaunchReview();
        }

        /// <summary>
        /// Counts a finished story in memory. Example with defaults: when enabled and minWaitDate
        /// has passed, the second story opens the store listing, and only then is the count
        /// persisted.
        /// </summary>
        private void StoryCompleted(Activity activity)
        {
            _activity = activity;
            storiesCompleted++;

            if (IsEnabled && storiesCompleted >= minStoriesCompletionTimes)
            {
                if (DateTime.Now.Date >= minWaitDate.Date)
                {
                    LaunchPlayStore(activity);
                    // The stored count is replaced, as storiesCompleted already includes it.
                    UpdateStoryCompleted(storiesCompleted);
                }
            }
        }

        /// <summary>
        /// Example: enabled, launched 3 days ago (minimum 2), stored count 1, so 1 + 1 = 2 meets 2,
        /// and last reviewed 130 days ago (minimum 120) gives true. Each call also writes the
        /// incremented count back, or 0 when no record exists.
        /// </summary>
        public bool ShouldDialogBeShown()
        {
            var isDialogNeedToAppear = false;

            #region Check Review status
            var isReviewEnabled = IsEnabled;
            #endregion

            #region Check app launch date
            if (_appReviewLaunchDateService == null)
                _appReviewLaunchDateService = new SqlAppReviewLaunchDate();

            AppReviewFirstLaunchDateModel appReviewFirstLaunchDateResult = _appReviewLaunchDateService.GetRecord();

            var isAppMinDaysReached = false;

            if (appReviewFirstLaunchDateResult != null && appReviewFirstLaunchDateResult.Value != DateTime.MinValue)
            {
                // With the default of 2 days, a launch at 10:00 on day 0 passes from 10:00 on day
                // 2.
                if (appReviewFirstLaunchDateResult.Value.AddDays(minDaysInUseFirstTime) <= DateTime.Now) // it means we can show the pop up 
                {
                    isAppMinDaysReached = true;
                }
            }
            #endregion

            #region Check stories storiesCompleted
            if (storyCompletionService == null)
                storyCompletionService = new SqlStoryCompletion();

            int? completionStoriesResult = storyCompletionService.GetRecord();
            var actualCompletionStories = 0;

            if (completionStoriesResult.HasValue)
            {
                actualCompletionStories = completionStoriesResult.Value + 1; // +1 for the story that we are currently viewing that story
            }
            var areStoriesEnough = actualCompletionStories >= minStoriesCompletionTimes;
            UpdateStoryCompleted(actualCompletionStories);
            #endregion

            #region Check Last reviwed
            if (_appReviewedDateService == null)
                _appReviewedDateService = new SqlAppReviewedDate();

            AppReviewedDateModel appReviewDateResult = _appReviewedDateService.GetRecord();

            bool isTimeThresholdPassed;


            // A user who has never reviewed passes the wait check.
            if (appReviewDateResult == null || appReviewDateResult.Value == DateTime.MinValue)
            {
                isTimeThresholdPassed = true;
            }
            else
            {
                isTimeThresholdPassed = HasTimeThresholdPassed(appReviewDateResult.Value);
            }
            #endregion

            if (isReviewEnabled && isAppMinDaysReached && areStoriesEnough && isTimeThresholdPassed)
            {
                isDialogNeedToAppear = true;
            }

            return isDialogNeedToAppear;
        }

        /// <summary>
        /// Stamps now as the last review, which restarts the minWaitDays wait checked by
        /// HasTimeThresholdPassed.
        /// </summary>
        public void UpdateLastReviewedDate()
        {
            if (_appReviewedDateService == null)
                _appReviewedDateService = new SqlAppReviewedDate();

            _appReviewedDateService.Set(DateTime.Now);
        }

        /// <summary>
        /// Example: last reviewed 100 days ago with a wait of 120 gives false; at 120 days or more
        /// it gives true.
        /// </summary>
        bool HasTimeThresholdPassed(DateTime lastReviewedDate)
        {
            var daysInReview = minWaitDays;

            return lastReviewedDate.AddDays(daysInReview) <= DateTime.Now; // if now is after currents days to wait, then we can launch the alert.
        }

        // fallback for when the 'onComplete' is not successful, maybe => https://stackoverflow.com/questions/71412553/google-play-core-review-reviewinfo-always-reviewerrorcode-status-source-mappin
        public void LaunchPlayStore(Activity activity)
        {
            // Tries the market scheme first. If no app handles it, the resulting
            // ActivityNotFoundException falls back to the web listing, and any other exception is
            // only reported to the exception tracker. The package name comes from the application
            // context, so both URLs point at this app.
            string packageName = Application.Context.PackageName;
            try
            {
                TransitionHelper.StartActivity(activity, new Intent(Intent.ActionView, Android.Net.Uri.Parse($"market://details?id={packageName}")), Library.SelveTor.Portable.Enums.FooterViewType.Default, TransitionAnimationType.None);
            }
            catch (ActivityNotFoundException ex)
            {
                TransitionHelper.StartActivity(activity, new Intent(Intent.ActionView, Android.Net.Uri.Parse($"https://play.google.com/store/apps/details?id={packageName}")), Library.SelveTor.Portable.Enums.FooterViewType.Default, TransitionAnimationType.None);
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(typeof(AppReviewManager), ex, "LaunchPlayStore");
            }
        }

        /// <summary>
        /// A review manager is created for the given activity on each call. With
        /// isOnStoryCompletion true the story is counted and the thresholds are checked; with false
        /// the store opens at once with no checks.
        /// </summary>
        public void LaunchGoogleAppReview(Activity activity, bool isOnStoryCompletion = false)
        {
            _activity = activity;
            reviewManager = ReviewManagerFactory.Create(_activity);

            if (isOnStoryCompletion)
            {
                StoryCompleted(activity);
            }
            else
            {
                LaunchPlayStore(activity);
            }
        }

        /// <summary>
        /// Requests review info asynchronously. When the task completes, the listener passes the
        /// result to OnReviewInfoReady, which stores it for LaunchReview.
        /// </summary>
        void StartWarmUp()
        {
            requestReviewManager = reviewManager.RequestReviewFlow();
            reviewInfoListener = new ReviewInfoOnCompleteListener();
            reviewInfoListener.OnReviewInforReady += OnReviewInfoReady;
            requestReviewManager.AddOnCompleteListener(reviewInfoListener);
        }

        /// <summary>
        /// Once review info exists, the in-app flow starts and the next allowed date is saved.
        /// Otherwise it retries: with defaults, info has 2000 ms plus up to three 1000 ms retries
        /// to arrive before the timer is disposed without showing anything.
        /// </summary>
        void LaunchReview()
        {
            if (reviewInfo != null)
            {
                // continue after return back from the review
                reviewManager.LaunchReviewFlow(_activity, reviewInfo).AddOnCompleteListener(new TaskOnCompleteListener());
                // The next allowed date is kept in memory for StoryCompleted and is also written
                // to its own record.
                minWaitDate = DateTime.Now.AddDays(minWaitDays);
                if (appReviewMinDaysService == null)
                    appReviewMinDaysService = new SqlAppReviewDays();
                appReviewMinDaysService.Set(minWaitDate);

                DisposeTimer();
            }
            else if (timerCurrentRetry < timerMaxRetries)
            {
                RestartTimer(delayPopUpRetryTime);
                timerCurrentRetry++;
            }
            else
            {
                DisposeTimer();
            }
        }

        #region Timer
        /// <summary>
        /// Creates a fresh one-shot timer that fires once after delayPopUpDefaultTime.
        /// </summary>
        void StartTimer()
        {
            delayTimer = new Timer()
            {
                Interval = delayPopUpDefaultTime,
            };
            delayTimer.Elapsed += DelayTimer_Elapsed;
            delayTimer.AutoReset = false;
            delayTimer.Enabled = true;
        }

        void StopTimer()
        {
            delayTimer.Enabled = false;
            delayTimer.Stop();
        }

        /// <summary>
        /// The handler is removed before disposal, so the timer keeps no reference to this
        /// instance.
        /// </summary>
        void DisposeTimer()
        {
            delayTimer.Elapsed -= DelayTimer_Elapsed;
            delayTimer.Dispose();
        }

        /// <summary>
        /// Setting Enabled again re-arms the one-shot timer with the new interval. This needs the
        /// timer to be undisposed, which holds because DisposeTimer runs only on the final
        /// outcomes.
        /// </summary>
        void RestartTimer(int interval)
        {
            delayTimer.Interval = interval;
            delayTimer.Enabled = true;
        }
        #endregion

        #region Events

        void OnReviewInfoReady(object sender, ReviewInfoEvent e)
        {
            // A null event stands for a failed request. reviewInfo is left unchanged, so
            // LaunchReview keeps retrying until it runs out of retries.
            if (e == null)
            {
                return;
            }
            reviewInfo = e.Value;
        }
        #endregion

        /// <summary>
        /// With the flag set, value is added to the stored count; for example, stored 3 with value
        /// 2 gives 5, and this needs a stored record because .Value is read. Otherwise value
        /// overwrites the count.
        /// </summary>
        void UpdateStoryCompleted(int value, bool activity = false)
        {

            if (storyCompletionService == null)
                storyCompletionService = new SqlStoryCompletion();

            if (activity)
            {
                int currentStoryReviewCount = storyCompletionService.GetRecord().Value;
                storyCompletionService.Set(currentStoryReviewCount += value);
            }
            else
            {
                storyCompletionService.Set(value);
            }
        }
        #endregion

        #region Public

        /// <summary>
        /// A null argument keeps the current values, and IsEnabled changes only here. The timer
        /// delays and the retry count are not taken from the server.
        /// </summary>
        public void SetApiDefaultValues(Library.SelveTor.Portable.Models.WebService.AppReviewInfo appReviewSettings)
        {
            if (appReviewSettings != null)
            {
                IsEnabled = appReviewSettings.IsEnabled;
                minStoriesCompletionTimes = appReviewSettings.MinCompletionTimes;
                minDaysInUseFirstTime = appReviewSettings.MinDisplayDate;
                minWaitDays = appReviewSettings.MinWaitDays;
            }
        }

        /// <summary>
        /// Detaches the review-info handler and, if a timer exists, disposes it.
        /// </summary>
        public void FreeMemoryLeaks()
        {
            if (reviewInfoListener != null) reviewInfoListener.OnReviewInforReady -= OnReviewInfoReady;
            if (delayTimer != null)
                DisposeTimer();
        }
        #endregion

        #region Singleton

        /// <summary>
        /// Created on first access, and the same instance is returned afterwards.
        /// </summary>
        public static AppReviewManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new AppReviewManager();

                return instance;
            }
        }
        #endregion
    }

    #region Required Classes to uderstand the google life cycles

    public class ReviewInfoEvent : EventArgs
    {
        public ReviewInfo Value { get; set; }
    }

    /// <summary>
    /// Bridges the Java task completion to a C# event carrying the ReviewInfo.
    /// </summary>
    public class ReviewInfoOnCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        public EventHandler<ReviewInfoEvent> OnReviewInforReady;

        /// <summary>
        /// A failed task raises the event with null. Any exception thrown while reading the result
        /// is caught and also raised as null.
        /// </summary>
        public void OnComplete(Task p0)
        {
            if (!p0.IsSuccessful)
            {
                OnReviewInforReady(this,null);
            }

            try
            {
                this.GetReviewInfo(p0);
            }
            catch (Exception ex)
            {
                OnReviewInforReady(this, null);
            }
        }
        void GetReviewInfo(Task p0)
        {
            // The Java result is fetched by its class token and cast to ReviewInfo.
            var reviewInfo = (ReviewInfo)p0.GetResult(Java.Lang.Class.FromType(typeof(ReviewInfo)));
            OnReviewInforReady(this, new ReviewInfoEvent { Value = reviewInfo });
        }
    }

    /// <summary>
    /// Gives LaunchReviewFlow a completion listener that takes no action.
    /// </summary>
    public class TaskOnCompleteListener : global::Java.Lang.Object, IOnCompleteListener
    {
        public void OnComplete(Task p0)
        {

        }
    }
    #endregion
}
