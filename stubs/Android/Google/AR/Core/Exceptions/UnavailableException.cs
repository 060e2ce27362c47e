// Stand-in for ARCore's exceptions (Google.AR.Core.Exceptions): why an AR session cannot be created.
namespace Google.AR.Core.Exceptions
{
    public class UnavailableException : Java.Lang.Exception
    {
        public UnavailableException() { }

        public UnavailableException(string message) : base(message) { }
    }

    /// <summary>
    /// These subclasses have only a parameterless constructor here, while ARCore's also take a
    /// message.
    /// </summary>
    public class UnavailableArcoreNotInstalledException : UnavailableException
    {
    }

    public class UnavailableApkTooOldException : UnavailableException
    {
    }

    public class UnavailableSdkTooOldException : UnavailableException
    {
    }

    public class UnavailableDeviceNotCompatibleException : UnavailableException
    {
    }

    public class UnavailableUserDeclinedInstallationException : UnavailableException
    {
    }
}
