/*
 * Wraps Android's CountDownTimer so callers can subscribe to C# events for each tick and for
 * completion.
 */
using Android.OS;

namespace SelveTor.Droid.HelperGeneral
{
    public class CustomTimer : CountDownTimer
    {
        public delegate void FinishEvent();

        public delegate void TickEvent(long millisUntilFinished);

        public event FinishEvent FinishedEvent;
        public event TickEvent TickedEvent;

        /// <summary>
        /// The tick interval is fixed at 1000 ms; the argument is the total duration in
        /// milliseconds.
        /// </summary>
        public CustomTimer(long totaltimeMiliseconds)
            : base(totaltimeMiliseconds, 1000)
        {
        }

        public override void OnTick(long millisUntilFinished)
        {
            TickedEvent?.Invoke(millisUntilFinished);
        }

        public override void OnFinish()
        {
            FinishedEvent?.Invoke();
        }

        public void StartTimer()
        {
            Start();
        }

        public void StopTimer()
        {
            Cancel();
        }

        /// <summary>
        /// Clears only the finish subscribers; TickedEvent handlers stay attached.
        /// </summary>
        public void FreeMemoryLeaks()
        {
            this.FinishedEvent = null;
        }
    }
}
