using System;
using System.Threading.Tasks;
using Android.OS;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Merges calls that come closer together than the delay: the work of the last call runs once,
    /// the delay after it, on the main looper, and every merged caller gets that result.
    /// </summary>
    public class TaskDebouncer
    {
        private readonly int delayMilliseconds;
        private readonly Handler handler = new(Looper.MainLooper);
        private Action pendingRun;
        private object pendingCompletion;

        public TaskDebouncer(int delayMilliseconds)
        {
            this.delayMilliseconds = delayMilliseconds;
        }

        public Task<T> DebounceAsync<T>(Func<Task<T>> work)
        {
            if (pendingRun != null)
            {
                handler.RemoveCallbacks(pendingRun);
            }
            var completion = pendingCompletion as TaskCompletionSource<T> ?? new TaskCompletionSource<T>();
            pendingCompletion = completion;
            pendingRun = async () =>
            {
                pendingRun = null;
                pendingCompletion = null;
                try
                {
                    completion.SetResult(await work());
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            };
            handler.PostDelayed(pendingRun, delayMilliseconds);
            return completion.Task;
        }
    }
}
