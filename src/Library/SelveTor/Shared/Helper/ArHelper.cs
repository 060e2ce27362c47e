/*
 * Reports whether the device can run AR. It requires Android N or later, and it rejects a device
 * whose reported OpenGL ES version parses below MIN_OPENGL_VERSION. For any other device the
 * answer comes from the ARCore availability check.
 */
using Android.App;
using Android.OS;
using Google.AR.Core;
using SelveTor.Droid.HelperGeneral;
using System.Globalization;

namespace Library.SelveTor.Shared.Helper
{
    public class ArHelper
    {
        /// <summary>
        /// This is the lowest OpenGL ES version allowed. It is compared as a double, so a reported
        /// "2.0" fails and "3.2" passes.
        /// </summary>
        private static readonly double MIN_OPENGL_VERSION = 3.0;

        public static bool IsArSupported()
        {
            if (VersionHelper.CheckSystemVersion(BuildVersionCodes.N))
            {
                var configurationInfo = ((ActivityManager)Application.Context.GetSystemService(Android.Content.Context.ActivityService)).DeviceConfigurationInfo;

                // A ReqGlEsVersion of 0 skips the version check entirely. So does a version string
                // that fails to parse. In both cases the ARCore check alone decides.
                if (configurationInfo.ReqGlEsVersion != 0)
                {
                    var openGlVersionString = configurationInfo.GlEsVersion;

                    if (double.TryParse(openGlVersionString, NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleValue) && doubleValue < MIN_OPENGL_VERSION)
                    {
                        return false;
                    }
                }

                return ArCoreApk.Instance.CheckAvailability(Application.Context).IsSupported;
            }

            return false;
        }
    }
}
