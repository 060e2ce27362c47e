using System.Collections.Generic;

namespace SelveTor.Droid.NetworkBackground
{
    /// <summary>
    /// Keeps one call of each kind at a time: asking whether one is in progress takes the lock
    /// when it is free; the caller frees it when done.
    /// </summary>
    public static class NetworkCallLockManager
    {
        private static readonly object Sync = new();
        private static readonly HashSet<string> MailPiecesInProgress = new();
        private static bool uploadServiceSetupInProgress;
        private static bool deviceRegistrationInProgress;

        public static bool IsMailPieceTrackInProgress(string mailPieceId)
        {
            lock (Sync)
            {
                return !MailPiecesInProgress.Add(mailPieceId ?? string.Empty);
            }
        }

        public static void SetMailPieceTrackIsNotInProgress(string mailPieceId)
        {
            lock (Sync)
            {
                MailPiecesInProgress.Remove(mailPieceId ?? string.Empty);
            }
        }

        /// <summary>
        /// The upload service, once started, frees this lock when it is created.
        /// </summary>
        public static bool IsUploadNetworkServiceSetupInProgress()
        {
            lock (Sync)
            {
                bool inProgress = uploadServiceSetupInProgress;
                uploadServiceSetupInProgress = true;
                return inProgress;
            }
        }

        public static void SetUploadNetworkServiceSetupIsNotInProgress()
        {
            lock (Sync)
            {
                uploadServiceSetupInProgress = false;
            }
        }

        public static bool IsDeviceRegistrationInProgress()
        {
            lock (Sync)
            {
                bool inProgress = deviceRegistrationInProgress;
                deviceRegistrationInProgress = true;
                return inProgress;
            }
        }

        public static void SetDeviceRegistrationIsNotInProgress()
        {
            lock (Sync)
            {
                deviceRegistrationInProgress = false;
            }
        }
    }
}
