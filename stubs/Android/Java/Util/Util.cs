// Stand-in for the Android platform (Mono.Android): java.util bits the app names (its usings need the namespaces).
namespace Java.Util
{
    /// <summary>
    /// This UUID has no members and cannot be created, unlike java.util.UUID, which offers
    /// randomUUID and a public constructor.
    /// </summary>
    public sealed class UUID : Java.Lang.Object
    {
        private UUID() { }
    }
}

namespace Java.Util.Logging
{
    public sealed class Logger : Java.Lang.Object
    {
        private Logger() { }
    }
}

namespace Java.Util.Functions
{
    [Android.Runtime.Register("java/util/function/Consumer")]
    public interface IConsumer : Android.Runtime.IJavaObject
    {
        void Accept(Java.Lang.Object t);
    }

    [Android.Runtime.Register("java/util/function/Function")]
    public interface IFunction : Android.Runtime.IJavaObject
    {
        Java.Lang.Object Apply(Java.Lang.Object t);
    }
}

namespace Java.Util.Concurrent
{
    public interface IExecutor : Android.Runtime.IJavaObject
    {
        void Execute(Java.Lang.IRunnable command);
    }

    /// <summary>Runs commands on the main loop (ContextCompat.GetMainExecutor).</summary>
    internal sealed class MainExecutor : Java.Lang.Object, IExecutor
    {
        internal static readonly MainExecutor Instance = new();

        public void Execute(Java.Lang.IRunnable command) => StandIn.MainLoop.Post(command.Run);
    }

    [Android.Runtime.Register("java/util/concurrent/Callable")]
    public interface ICallable : Android.Runtime.IJavaObject
    {
        Java.Lang.Object Call();
    }
}
