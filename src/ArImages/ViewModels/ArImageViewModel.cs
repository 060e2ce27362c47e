/*
 * Fetches a streaming video address for a recognised image and enforces a daily request allowance
 * for anonymous users. Status, remaining-count, limit and navigation events are published through
 * LiveData that the view observes. The public GetVideoPathAsync stores its arguments in fields and
 * hands a parameterless method to a debouncer, which reads those fields later. Anonymous requests
 * spend from apiLimit, which is set in the background at construction from the persisted daily
 * count, and each counted attempt is written back to that store. An unauthorised response logs a
 * signed-in user out or ends an anonymous user's allowance.
 */
using System;
using System.Threading.Tasks;
using AndroidX.Lifecycle;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Shared.ConnectionManager;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.SqlLite;
using SelveTor.Droid.ArImages.Views.Helpers;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;

namespace SelveTor.Droid.ArImages.ViewModels
{
    using Library.SelveTor.Portable.SharedResources;

    public class ArImageViewModel : AndroidX.Lifecycle.ViewModel
    {
        private readonly MutableLiveData ApiStatusLiveData = new MutableLiveData();
        private readonly MutableLiveData ThresholdLiveData = new MutableLiveData();
        private readonly MutableLiveData ReachedLimitLiveData = new MutableLiveData();
        private readonly MutableLiveData NavigationEventLiveData = new MutableLiveData();
        private readonly TaskDebouncer debouncerService = new TaskDebouncer(500);
        /// <summary>
        /// The remaining count at or below which ThresholdLiveData starts receiving updates.
        /// </summary>
        private readonly int threshold = 6;
        private ARStampsConnectionManager connectionManager;
        private int apiLimit;
        public VideoCompletePopupVersion VideoCompletePopupVersion;
        private string videoPath;
        private string _imageReferenceId;
        private string _deviceId;

        public ArImageViewModel()
        {
            connectionManager = new ARStampsConnectionManager(HttpClientHelper.Instance);
            connectionManager.OnApiStatusUpdate += MediaService_OnApiStatusUpdate;
            // The daily count is loaded without being awaited; until it completes, apiLimit keeps
            // its default of zero.
            Task.Run(async () => { await CheckAnonDailyCountAsync(); });
            // The popup version is chosen from the login state at construction.
            VideoCompletePopupVersion = LoginTokenHelper.IsAnonymousUser
                ? VideoCompletePopupVersion.Anon
                : VideoCompletePopupVersion.LoggedIn;
        }

        public LiveData GetApiStatus()
        {
            return ApiStatusLiveData;
        }

        public LiveData GetThresholdData()
        {
            return ThresholdLiveData;
        }

        public LiveData GetLimitStatus()
        {
            return ReachedLimitLiveData;
        }

        public LiveData GetNavigationData()
        {
            return NavigationEventLiveData;
        }

        public Task<VideoResponse> GetVideoPathAsync(string imageReferenceId, string deviceId)
        {
            // Stored in fields because the debounced methods take no arguments and read these
            // values when they run.
            _imageReferenceId = imageReferenceId;
            _deviceId = deviceId;

            if (LoginTokenHelper.IsAnonymousUser)
            {
                return debouncerService.DebounceAsync<VideoResponse>(GetVideoPathAnonAsync);
            }

            return debouncerService.DebounceAsync<VideoResponse>(GetVideoPathAsync);
        }

        private async Task<VideoResponse> GetVideoPathAsync()
        {
            try
            {
                var apiResponse =
                    await connectionManager.GetVideoPathAsync(_imageReferenceId, _deviceId, LicenceType.SightsAndSounds);
                if (apiResponse.IsSuccess)
                {
                    var responseBody = apiResponse.ResponseBody;
                    // The format suffix is appended to the media endpoint URL to form the playable
                    // path.
                    videoPath = responseBody.Media.EndpointUrl + "(format=mpd-time-cmaf)";
                    return new VideoResponse
                    {
                        VideoPath = videoPath,
                        IsSuccess = true,
                        Id = responseBody?.Media?.Id,
                        Title = responseBody?.Media?.Title,
                    };
                }

                return new VideoResponse { IsSuccess = false, ErrorMessage = apiResponse.ErrorMessage };
            }
            catch (UnauthorisedException)
            {
                // A signed-in user who gets an unauthorised response is sent to log out, and the
                // caller gets null instead of a response. Other exceptions propagate to the
                // caller.
                NavigationEventLiveData.PostValue(
                    new NavigationEventLiveData(NavigationEvent.LogOut));
                return null;
            }
        }

        private async Task<VideoResponse> GetVideoPathAnonAsync()
        {
            // With no allowance left, the service is not called at all and the view is told the
            // limit is reached.
            if (apiLimit == 0)
            {
                ReachedLimitLiveData.PostValue(new BooleanLiveData(true));
                VideoCompletePopupVersion = VideoCompletePopupVersion.AnonComplete;
                return null;
            }

            try
            {
                var apiResponse = await connectionManager.GetVideoPathAsync(_imageReferenceId, _deviceId, LicenceType.SightsAndSounds);
                VideoResponse response;
                if (apiResponse.IsSuccess)
                {
                    var responseBody = apiResponse.ResponseBody;
                    videoPath = responseBody.Media.EndpointUrl + "(format=mpd-time-cmaf)";
                    response = new VideoResponse
                    {
                        VideoPath = videoPath,
                        IsSuccess = true,
                        Id = responseBody?.Media?.Id,
                        Title = responseBody?.Media?.Title,
                    };
                }
                else
                {
                    response = new VideoResponse { IsSuccess = false, ErrorMessage = apiResponse.ErrorMessage };
                }

                // An attempt counts against the allowance when it succeeds or when it fails with
                // any error other than that one generic StringResource message. For example, with
                // apiLimit 6 the view receives 5, the limit drops to 5 and the attempt is saved.
                // At apiLimit 1 the view receives 0 and the popup switches to its final anonymous
                // version.
                if (apiResponse.IsSuccess ||
                        !apiResponse.ErrorMessage.Equals(StringResource.something_went_wrong_please_check_))
                {
                    // Posts the count that will remain after this attempt, but only once the
                    // allowance is at or below the threshold.
                    if (apiLimit <= threshold)
                    {
                        ThresholdLiveData.PostValue(new SimpleLiveData<int>(apiLimit - 1));
                    }

                    DecreaseTrackingLimitBy(1);

                    if (apiLimit == 0)
                    {
                        this.VideoCompletePopupVersion = VideoCompletePopupVersion.AnonComplete;
                    }

                    await SaveAttemptAsync();
                }

                return response;
            }
            catch (UnauthorisedException)
            {
                // An anonymous user who gets an unauthorised response loses the rest of the
                // allowance, and the count store's token is expired.
                VideoCompletePopupVersion = VideoCompletePopupVersion.AnonComplete;
                ReachedLimitLiveData.PostValue(new BooleanLiveData(true));
                await (await AnonArStampCountDatabase.Instance).ExpireTokenAsync();
                return null;
            }
        }

        private async Task SaveAttemptAsync()
        {
            // The persisted count is increased with the anonymous token's expiration time, or with
            // the current time when no token exists.
            var anonToken = LoginTokenHelper.GetAnonToken(new KeyChainHelper(),
                AnonTokenType.ArStampCountTimeDetailToken);
            var tokenExpirationTime = anonToken?.ExpirationTime;
            await (await AnonArStampCountDatabase.Instance).IncreaseCountByOneAsync(tokenExpirationTime ?? DateTime.Now);
        }

        private void MediaService_OnApiStatusUpdate(object sender, ApiCallStatus e)
        {
            // PostValue works from any thread, and LiveData delivers the value to observers on the
            // main thread.
            var liveData = new ApiStatusLiveData(e);
            ApiStatusLiveData.PostValue(liveData);
        }

        private void DecreaseTrackingLimitBy(int num)
        {
            apiLimit -= num;
        }

        private void SetTrackingLimit(int limit)
        {
            apiLimit = limit;
        }

        private async Task CheckAnonDailyCountAsync()
        {
            // No stored count gives the full allowance of 10. Otherwise the remainder is clamped
            // at zero, so 3 used leaves 7 and 12 used leaves 0.
            var todayCount = await (await AnonArStampCountDatabase.Instance).GetTodayCountAsync();
            if (!todayCount.HasValue)
            {
                SetTrackingLimit(10);
            }
            else
            {
                SetTrackingLimit(Math.Max(0, 10 - todayCount.Value));
            }
        }
    }

    /// <summary>
    /// Wraps a managed value in a Java object so it can be posted to a MutableLiveData.
    /// </summary>
    public class SimpleLiveData<T> : Java.Lang.Object
    {
        public T Value { get; }
        public SimpleLiveData(T value) => Value = value;
    }
}
