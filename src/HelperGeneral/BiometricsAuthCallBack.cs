using System;
using AndroidX.Biometric;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Passes the biometric prompt's outcome on as events: AuthSucceeded, or AuthFailed with the
    /// prompt's error code (lockout, the negative button, cancel ...). A finger or face that is not
    /// recognised leaves the prompt open and raises nothing.
    /// </summary>
    public class BiometricsAuthCallBack : BiometricPrompt.AuthenticationCallback
    {
        public event EventHandler AuthSucceeded;
        public event EventHandler<int> AuthFailed;

        public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult result)
        {
            base.OnAuthenticationSucceeded(result);
            AuthSucceeded?.Invoke(this, EventArgs.Empty);
        }

        public override void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString)
        {
            base.OnAuthenticationError(errorCode, errString);
            AuthFailed?.Invoke(this, errorCode);
        }
    }
}
