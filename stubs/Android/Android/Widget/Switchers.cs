// Stand-in for the Android platform: android.widget ViewAnimator, ViewSwitcher, TextSwitcher and NumberPicker.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ViewAnimator : FrameLayout
    {
        private int displayed;

        public ViewAnimator(Context context) : base(context) { }

        public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected ViewAnimator(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Android.Views.Animations.Animation InAnimation { get; set; }

        public Android.Views.Animations.Animation OutAnimation { get; set; }

        public View CurrentView => GetChildAt(displayed);

        /// <summary>Shows one child at a time: the others are gone.</summary>
        public int DisplayedChild
        {
            get => displayed;
            // Out-of-range values wrap by modulo here, so 5 with three children shows child 2 and
            // -1 shows child 2; Android shows child 0 for any value past the end and the last
            // child for any negative one. The in and out animations are not run.
            set
            {
                displayed = ChildCount == 0 ? 0 : ((value % ChildCount) + ChildCount) % ChildCount;
                for (int i = 0; i < ChildCount; i++)
                {
                    GetChildAt(i).Visibility = i == displayed ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        public void ShowNext() => DisplayedChild = displayed + 1;
    }

    public class ViewSwitcher : ViewAnimator
    {
        public ViewSwitcher(Context context) : base(context) { }

        public ViewSwitcher(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected ViewSwitcher(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public View NextView => GetChildAt(DisplayedChild == 0 ? 1 : 0);

        /// <summary>The factory makes the switcher's two children.</summary>
        public void SetFactory(IViewFactory factory)
        {
            AddView(factory.MakeView());
            AddView(factory.MakeView());
            DisplayedChild = 0;
        }

        public interface IViewFactory
        {
            View MakeView();
        }
    }

    public class TextSwitcher : ViewSwitcher
    {
        public TextSwitcher(Context context) : base(context) { }

        public TextSwitcher(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected TextSwitcher(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public void SetText(string text)
        {
            if (NextView is TextView t)
            {
                t.Text = text;
            }
            ShowNext();
        }

        public void SetCurrentText(string text)
        {
            if (CurrentView is TextView t)
            {
                t.Text = text;
            }
        }
    }

    public class NumberPicker : LinearLayout
    {
        private int value;

        public NumberPicker(Context context) : base(context) { }

        public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected NumberPicker(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public bool WrapSelectorWheel { get; set; }

        public string[] DisplayedValues { get; private set; }

        public void SetDisplayedValues(string[] displayedValues) => DisplayedValues = displayedValues;

        /// <summary>The selected value (the device's select picks it), kept within MinValue..MaxValue.</summary>
        public int Value
        {
            get => value;
            // Always clamped here, so with MinValue 1 and MaxValue 10 a value of 12 becomes 10;
            // when WrapSelectorWheel is true Android wraps the value instead, giving 2.
            set => this.value = Math.Max(MinValue, Math.Min(MaxValue, value));
        }
    }
}
