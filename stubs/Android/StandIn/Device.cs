// Stand-in for the Android platform: what the stand-in device decides for the platform (its data folder,
// the app's package name, the permissions it denies, the server certificate it trusts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Android.Content.PM;

namespace StandIn
{
    public static class Device
    {
        private static string dataDirectory;
        private static string packageName;

        /// <summary>The app's data folder (shared preferences, files, cache, databases); a fresh temp folder if unset.</summary>
        public static string DataDirectory
        {
            get
            {
                if (dataDirectory == null)
                {
                    dataDirectory = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
                }
                Directory.CreateDirectory(dataDirectory);
                return dataDirectory;
            }
            set
            {
                dataDirectory = value;
                SharedPreferences.Forget();
            }
        }

        /// <summary>The manifest's package, from the AndroidManifest.xml the build copies beside the app.</summary>
        public static string PackageName
        {
            get => packageName ??= ReadPackageName() ?? "com.standin.app";
            set => packageName = value;
        }

        /// <summary>Permissions the user denies; every other permission is granted.</summary>
        public static HashSet<string> DeniedPermissions { get; } = new();

        /// <summary>The Android version the device runs (34, Android 14).</summary>
        public static int SdkInt { get; set; } = 34;

        /// <summary>Forgets the platform's state (activities, layers, notifications, services) for a new run of the app.</summary>
        public static void Reset()
        {
            Activities.Reset();
            Notifications.Reset();
            SystemServices.Reset();
            SharedPreferences.Forget();
            Android.App.Service.Reset();
            DeniedPermissions.Clear();
        }

        /// <summary>
        /// TLS as the device checks it: a certificate the system trusts, or the stand-in server's self-signed one, given
        /// (PEM) in the environment variable SELVETOR_SERVER_CERTIFICATE by whoever started the server.
        /// </summary>
        public static bool Trusts(X509Certificate2 certificate, SslPolicyErrors errors) => errors == SslPolicyErrors.None
            || errors == SslPolicyErrors.RemoteCertificateChainErrors && certificate != null
            && certificate.ExportCertificatePem().Trim() == Environment.GetEnvironmentVariable("SELVETOR_SERVER_CERTIFICATE")?.Trim();

        public static Permission PermissionFor(string permission) =>
            DeniedPermissions.Contains(permission) ? Permission.Denied : Permission.Granted;

        internal static Java.IO.File Folder(string name)
        {
            var path = Path.Combine(DataDirectory, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        private static string ReadPackageName()
        {
            var file = Path.Combine(ResourceIds.AppDirectory, "AndroidManifest.xml");
            return File.Exists(file) ? (string)XDocument.Load(file).Root?.Attribute("package") : null;
        }
    }
}
