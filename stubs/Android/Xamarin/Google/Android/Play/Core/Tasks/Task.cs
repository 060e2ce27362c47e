// Stand-in for Play Core's tasks: a task finished at once whose listeners run on the stand-in device's main loop.
using System;
using StandIn;

namespace Xamarin.Google.Android.Play.Core.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    public class Task : Java.Lang.Object
    {
        private readonly Java.Lang.Object result;
        private readonly Exception exception;

        public Task(Java.Lang.Object result, Exception exception = null)
        {
            this.result = result;
            this.exception = exception;
        }

        public bool IsComplete => true;

        public bool IsSuccessful => exception == null;

        public Java.Lang.Object Result => result;

        public Exception Exception => exception;

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            MainLoop.Post(() => listener.OnComplete(this));
            return this;
        }
    }
}
