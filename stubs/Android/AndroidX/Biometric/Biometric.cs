// Stand-in for AndroidX Biometric: the stand-in device has biometrics enrolled unless told otherwise, and its
// prompt answers as StandIn.Sensors.Biometrics says (success, fail = locked out, cancel = negative button).
using System;
using Android.Content;
using AndroidX.Fragment.App;
using Java.Util.Concurrent;
using StandIn;

namespace AndroidX.Biometric
{
    public class BiometricManager : Java.Lang.Object
    {
        public const int BiometricSuccess = 0;
        public const int BiometricStatusUnknown = -1;
        public const int BiometricErrorUnsupported = -2;
        public const int BiometricErrorHwUnavailable = 1;
        public const int BiometricErrorNoneEnrolled = 11;
        public const int BiometricErrorNoHardware = 12;
        public const int BiometricErrorSecurityUpdateRequired = 15;

        public static class Authenticators
        {
            public const int BiometricStrong = 15;
            public const int BiometricWeak = 255;
            public const int DeviceCredential = 32768;
        }

        public static BiometricManager From(Context context) => new();

        /// <summary>
        /// The authenticators argument is ignored, and only success or none-enrolled is returned.
        /// </summary>
        public int CanAuthenticate(int authenticators) => Sensors.BiometricsEnrolled ? BiometricSuccess : BiometricErrorNoneEnrolled;
    }

    public class BiometricPrompt : Java.Lang.Object
    {
        public const int ErrorHwUnavailable = 1;
        public const int ErrorCanceled = 5;
        public const int ErrorLockout = 7;
        public const int ErrorUserCanceled = 10;
        public const int ErrorNegativeButton = 13;

        private readonly IExecutor executor;
        private readonly AuthenticationCallback callback;

        /// <summary>
        /// The activity is ignored; no prompt fragment is attached.
        /// </summary>
        public BiometricPrompt(FragmentActivity activity, IExecutor executor, AuthenticationCallback callback)
        {
            this.executor = executor;
            this.callback = callback;
        }

        /// <summary>
        /// A null info is tolerated here, unlike AndroidX, which throws; a Fail answer gives one
        /// failure and then lockout at once, with no further attempts.
        /// </summary>
        public void Authenticate(PromptInfo info)
        {
            var answer = Sensors.Biometrics;
            Screen.AddLine("biometrics", $"{info?.Title}: {answer.ToString().ToLowerInvariant()}");
            Action result = answer switch
            {
                BiometricAnswer.Success => () => callback.OnAuthenticationSucceeded(new AuthenticationResult()),
                BiometricAnswer.Fail => () =>
                {
                    callback.OnAuthenticationFailed();
                    callback.OnAuthenticationError(ErrorLockout, new Java.Lang.String("Too many attempts. Try again later."));
                },
                _ => () => callback.OnAuthenticationError(ErrorNegativeButton, new Java.Lang.String(info?.NegativeButtonText ?? "Cancel")),
            };
            MainLoop.Post(() =>
            {
                if (executor != null)
                {
                    executor.Execute(new Java.Lang.Runnable(result));
                }
                else
                {
                    result();
                }
            });
        }

        /// <summary>
        /// Empty here, so a result already posted is still delivered and no ErrorCanceled is sent.
        /// </summary>
        public void CancelAuthentication() { }

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString) { }

            public virtual void OnAuthenticationFailed() { }

            public virtual void OnAuthenticationSucceeded(AuthenticationResult result) { }
        }

        public class AuthenticationResult : Java.Lang.Object
        {
            public int AuthenticationType => 2;
        }

        public class PromptInfo : Java.Lang.Object
        {
            public string Title { get; private set; }

            public string Subtitle { get; private set; }

            public string Description { get; private set; }

            public string NegativeButtonText { get; private set; }

            public bool IsConfirmationRequired { get; private set; } = true;

            public class Builder : Java.Lang.Object
            {
                private readonly PromptInfo info = new();

                public Builder SetTitle(string title)
                {
                    info.Title = title;
                    return this;
                }

                public Builder SetSubtitle(string subtitle)
                {
                    info.Subtitle = subtitle;
                    return this;
                }

                public Builder SetDescription(string description)
                {
                    info.Description = description;
                    return this;
                }

                public Builder SetNegativeButtonText(string text)
                {
                    info.NegativeButtonText = text;
                    return this;
                }

                public Builder SetConfirmationRequired(bool required)
                {
                    info.IsConfirmationRequired = required;
                    return this;
                }

                /// <summary>
                /// The same object is returned on every call with no checks, unlike AndroidX, which
                /// throws when the title or the negative button text is missing.
                /// </summary>
                public PromptInfo Build() => info;
            }
        }
    }
}
