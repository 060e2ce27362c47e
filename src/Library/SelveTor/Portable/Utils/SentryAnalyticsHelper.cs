/*
 * Reports exceptions and messages through the static SentrySdk, attaching names, flags and string
 * data to each report's scope. TrackException tags the class and method, and the detailed
 * TrackEvent tags the class and three flags. The lighter overloads only copy a data dictionary
 * into extras through SetData. Exceptions and the short TrackEvent use the SDK's default level,
 * the detailed TrackEvent Info or Error, and TrackExtendedEvent Warning.
 */
using System;
using System.Collections.Generic;
using Sentry;

namespace Library.SelveTor.Portable.Utils
{
    /// <summary>
    /// Error and event reports to Sentry. No DSN is configured here, so the SDK is off and the
    /// reports go nowhere.
    /// </summary>
    public static class SentryAnalyticsHelper
    {
        public static void TrackException(Type type, Exception exception, string methodName = null)
        {
            SentrySdk.CaptureException(exception, scope =>
            {
                // A null type or method name is tagged as an empty string rather than left out.
                scope.SetTag("class", type?.Name ?? string.Empty);
                scope.SetTag("method", methodName ?? string.Empty);
            });
        }

        public static void TrackEvent(Type type, string message, Dictionary<string, string> data = null, bool isNonFatal = false, bool isCrash = false,
            string sentryTraceId = null, string description = null, string category = null, bool isPriority = false)
        {
            SentrySdk.CaptureMessage(message, scope =>
            {
                scope.SetTag("class", type?.Name ?? string.Empty);
                // Flags are tagged as bool.ToString() text, "True" or "False", so filters must
                // match that casing.
                scope.SetTag("non_fatal", isNonFatal.ToString());
                scope.SetTag("crash", isCrash.ToString());
                scope.SetTag("priority", isPriority.ToString());
                scope.SetExtra("trace_id", sentryTraceId);
                scope.SetExtra("description", description);
                scope.SetExtra("category", category);
                // Dictionary entries are set after the fixed extras, so a key named "description",
                // "category" or "trace_id" overwrites them.
                SetData(scope, data);
            }, isCrash ? SentryLevel.Error : SentryLevel.Info);
        }

        public static void TrackEvent(string message, Dictionary<string, string> data = null)
        {
            SentrySdk.CaptureMessage(message, scope => SetData(scope, data));
        }

        public static void TrackExtendedEvent(string message, Dictionary<string, string> data)
        {
            SentrySdk.CaptureMessage(message, scope => SetData(scope, data), SentryLevel.Warning);
        }

        /// <summary>
        /// A request the server refused as unauthorised.
        /// </summary>
        public static void TrackEventUnauthorised(Type type)
        {
            // This is reported at Info level, since isCrash stays false.
            TrackEvent(type, "Unauthorised request", isNonFatal: true);
        }

        private static void SetData(Scope scope, Dictionary<string, string> data)
        {
            if (data != null)
            {
                foreach (var item in data)
                {
                    scope.SetExtra(item.Key, item.Value);
                }
            }
        }
    }
}
