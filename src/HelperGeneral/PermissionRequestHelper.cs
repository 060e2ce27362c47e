using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Asks for runtime permissions on behalf of an activity; the answer arrives in the activity's
    /// OnRequestPermissionsResult with the given request code.
    /// </summary>
    public class PermissionRequestHelper
    {
        private readonly Activity activity;

        public PermissionRequestHelper(Activity activity)
        {
            this.activity = activity;
        }

        public static bool IsPermissionGranted(Context context, string permission)
        {
            return ContextCompat.CheckSelfPermission(context, permission) == Permission.Granted;
        }

        /// <summary>
        /// Each entry is a permission and the reason shown when the user has refused it before.
        /// Returns true when every permission is already granted; otherwise the missing ones are
        /// requested and false is returned.
        /// </summary>
        public bool RequestPermission(int requestCode, List<string[]> permissions)
        {
            var missing = permissions.Where(p => !IsPermissionGranted(activity, p[0])).ToList();
            if (missing.Count == 0)
                return true;

            var toRequest = missing.Select(p => p[0]).ToArray();
            var reasons = missing.Where(p => p.Length > 1 && ActivityCompat.ShouldShowRequestPermissionRationale(activity, p[0])).Select(p => p[1]).ToList();

            if (reasons.Count == 0)
            {
                ActivityCompat.RequestPermissions(activity, toRequest, requestCode);
            }
            else
            {
                // The reasons are explained first; the system prompt follows the user's OK.
                var builder = AlertHelper.GetDialog(activity, null, string.Join("\n", reasons));
                builder.SetPositiveButton(StringResource.ok, (s, e) => ActivityCompat.RequestPermissions(activity, toRequest, requestCode));
                AlertHelper.Show(activity, builder);
            }

            return false;
        }
    }
}
