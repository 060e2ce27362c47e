/*
 * Scroll view that closes the soft keyboard when the user starts touching or scrolling it.
 * keyboardIsHidden makes the dismiss call run once per gesture: it is set on the first Down, Move
 * or Scroll and cleared on Up, Cancel or Outside. Every event still goes on to the base
 * ScrollView, so scrolling works as usual.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using SelveTor.Droid.HelperGeneral;

namespace SelveTor.Droid.CustomWidgets
{
    public class ScrollviewPrimary : ScrollView
    {
        private readonly Context context;
        private bool keyboardIsHidden;

        /// <summary>
        /// Runtime-created instance: context stays null, so touches never dismiss the keyboard.
        /// </summary>
        public ScrollviewPrimary(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ScrollviewPrimary(Context context) : base(context)
        {
            this.context = context;
        }

        public ScrollviewPrimary(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
        }

        public ScrollviewPrimary(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            this.context = context;
        }

        public ScrollviewPrimary(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
            context, attrs, defStyleAttr, defStyleRes)
        {
            this.context = context;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.Move:
                case MotionEventActions.Scroll:
                    if (!keyboardIsHidden)
                    {
                        // Dismissing the keyboard needs an Activity; for any other context the
                        // flag stays false and nothing happens.
                        if (context is Activity activity)
                        {
                            keyboardIsHidden = true;
                            KeyboardHelper.DismissKeyboard(activity);
                        }
                    }

                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                case MotionEventActions.Outside:
                    // Clearing the flag at the end of the gesture lets the next touch dismiss the
                    // keyboard again, for example after the user reopens it by tapping a field.
                    keyboardIsHidden = false;
                    break;
            }

            return base.OnTouchEvent(e);
        }
    }
}
