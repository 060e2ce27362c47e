/*
 * Layout that passes on at most one click per time window. Base clicks go to SingleClick, which
 * forwards the first click to the public Click field. Further clicks are dropped until a
 * background task clears the flag after _timer milliseconds.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace SelveTor.Droid.CustomWidgets
{
    public class RelativeLayoutSingleClick : RelativeLayout
    {
        private bool _clicked;

        /// <summary>
        /// This field hides View.Click. Handlers added through a RelativeLayoutSingleClick
        /// reference are throttled; handlers added through a base-typed reference go to the View
        /// event directly and are not.
        /// </summary>
        public EventHandler Click;

        /// <summary>
        /// Window length in milliseconds. It is read when each accepted click starts its reset
        /// task, so a change takes effect from the next accepted click.
        /// </summary>
        public int _timer = 1000;

        /// <summary>
        /// Runtime-created instance: SingleClick is not attached, so the Click field never fires.
        /// </summary>
        protected RelativeLayoutSingleClick(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        public RelativeLayoutSingleClick(Context context) : base(context)
        {
            base.Click += SingleClick;
        }

        public RelativeLayoutSingleClick(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            base.Click += SingleClick;
        }

        public RelativeLayoutSingleClick(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            base.Click += SingleClick;
        }

        public RelativeLayoutSingleClick(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
            context, attrs, defStyleAttr, defStyleRes)
        {
            base.Click += SingleClick;
        }

        private void SingleClick(object sender, EventArgs e)
        {
            if (!_clicked)
            {
                _clicked = true;
                Click?.Invoke(this, e);

                // The flag is reset on a thread-pool task, not on the UI thread. With the default
                // 1000, a second tap 300 ms after the first is ignored, while one at 1100 ms goes
                // through.
                Task.Run(async () =>
                {
                    await Task.Delay(_timer);
                    _clicked = false;
                });
            }
        }
    }
}
