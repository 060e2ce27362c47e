// Stand-in for Google Play services' Android.Gms.Tasks: a task that completes on the stand-in device's main loop.
using System.Collections.Generic;
using StandIn;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    public abstract class Task : Java.Lang.Object
    {
        public abstract bool IsComplete { get; }

        public abstract bool IsSuccessful { get; }

        public abstract Java.Lang.Object Result { get; }

        public abstract Java.Lang.Exception Exception { get; }

        public abstract Task AddOnCompleteListener(IOnCompleteListener listener);
    }

    /// <summary>The stand-in's task: finished with a result or an exception, listeners called on the main loop.</summary>
    public sealed class StandInTask : Task
    {
        private readonly List<IOnCompleteListener> listeners = new();
        private bool complete;
        private Java.Lang.Object result;
        private Java.Lang.Exception exception;

        public static StandInTask FromResult(Java.Lang.Object value)
        {
            var task = new StandInTask();
            task.Complete(value, null);
            return task;
        }

        public static StandInTask FromException(Java.Lang.Exception error)
        {
            var task = new StandInTask();
            task.Complete(null, error);
            return task;
        }

        public override bool IsComplete => complete;

        public override bool IsSuccessful => complete && exception == null;

        /// <summary>
        /// Before completion this gives null here, and on failure it throws a RuntimeException
        /// carrying only the message, while Play services throws IllegalStateException when the
        /// task is incomplete and RuntimeExecutionException on failure.
        /// </summary>
        public override Java.Lang.Object Result => exception == null ? result : throw new Java.Lang.RuntimeException(exception.Message);

        public override Java.Lang.Exception Exception => exception;

        public void Complete(Java.Lang.Object value, Java.Lang.Exception error)
        {
            result = value;
            exception = error;
            complete = true;
            foreach (var l in listeners)
            {
                MainLoop.Post(() => l.OnComplete(this));
            }
            listeners.Clear();
        }

        public override Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            if (complete)
            {
                MainLoop.Post(() => listener.OnComplete(this));
            }
            else
            {
                listeners.Add(listener);
            }
            return this;
        }
    }
}
