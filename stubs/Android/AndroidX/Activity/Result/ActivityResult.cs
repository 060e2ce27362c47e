// Stand-in for AndroidX Activity Result: launchers for contracts (here, permission requests answered by the device).
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using AndroidX.Activity.Result.Contract;

namespace AndroidX.Activity.Result
{
    public interface IActivityResultCallback : IJavaObject
    {
        void OnActivityResult(Java.Lang.Object p0);
    }

    public interface IActivityResultCaller : IJavaObject
    {
        ActivityResultLauncher RegisterForActivityResult(ActivityResultContract contract, IActivityResultCallback callback);
    }

    public sealed class ActivityResultLauncher : Java.Lang.Object
    {
        private readonly ActivityResultContract contract;
        private readonly IActivityResultCallback callback;

        internal ActivityResultLauncher(ActivityResultContract contract, IActivityResultCallback callback)
        {
            this.contract = contract;
            this.callback = callback;
        }

        public void Launch(Java.Lang.Object input) => contract.Run(input, callback.OnActivityResult);
    }
}

namespace AndroidX.Activity.Result.Contract
{
    public abstract class ActivityResultContract : Java.Lang.Object
    {
        /// <summary>
        /// This single Run step replaces the real contract's separate intent creation and result
        /// parsing.
        /// </summary>
        internal abstract void Run(Java.Lang.Object input, System.Action<Java.Lang.Object> deliver);
    }

    public static class ActivityResultContracts
    {
        /// <summary>Delivers a map of permission to granted (a Java.Lang.Object holding a Dictionary&lt;string, bool&gt;).</summary>
        public sealed class RequestMultiplePermissions : ActivityResultContract
        {
            internal override void Run(Java.Lang.Object input, System.Action<Java.Lang.Object> deliver)
            {
                var permissions = (input as Java.Lang.Boxed<string[]>)?.Value ?? new string[0];
                StandIn.Activities.RequestPermissions(permissions, (p, g) =>
                    deliver(new Java.Lang.Boxed<Dictionary<string, bool>>(
                        p.Zip(g).ToDictionary(x => x.First, x => x.Second == Android.Content.PM.Permission.Granted))));
            }
        }
    }
}
