// Stand-in for Play Core's tasks: a task finished at once whose listeners run on the stand-in device's main loop.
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
        private readonly Java.Lang.Exception exception;

        public Task(Java.Lang.Object result, Java.Lang.Exception exception = null)
        {
            this.result = result;
            this.exception = exception;
        }

        public bool IsComplete => true;

        public bool IsSuccessful => exception == null;

        public Java.Lang.Object Result => result;

        public Java.Lang.Exception Exception => exception;

        /// <summary>The result; a failed task throws its exception (as the given type when it is one).</summary>
        public Java.Lang.Object GetResult(Java.Lang.Class exceptionType)
        {
            if (exception == null)
            {
                return result;
            }
            throw exceptionType != null && exceptionType.Type.IsInstanceOfType(exception) ? exception : new Java.Lang.RuntimeException(exception.Message);
        }

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            MainLoop.Post(() => listener.OnComplete(this));
            return this;
        }
    }
}
