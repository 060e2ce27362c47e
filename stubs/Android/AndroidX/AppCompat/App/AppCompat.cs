// Stand-in for AndroidX AppCompat: AppCompatActivity, AppCompatDelegate and AlertDialog with its Builder (a layer whose
// buttons the device can tap; a tapped button runs its handler, then dismisses the dialog).
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity() { }

        public AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract class AppCompatDelegate : Java.Lang.Object
    {
        public static bool CompatVectorFromResourcesEnabled { get; set; }
    }

    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
    }

    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public AppCompatDialogFragment() { }

        public AppCompatDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog(RequireContext(), Theme);
    }

    public class AlertDialog : AppCompatDialog
    {
        private readonly AlertParams p;

        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        private AlertDialog(Context context, int themeResId, AlertParams p) : base(context, themeResId)
        {
            this.p = p;
            Layer.Kind = "alert";
        }

        protected override void OnCreate(Bundle savedInstanceState) => p?.Apply(this);

        public Android.Widget.Button GetButton(int whichButton) => FindViewById<Android.Widget.Button>(whichButton switch
        {
            (int)DialogButtonType.Positive => 0x01020019,
            (int)DialogButtonType.Negative => 0x0102001a,
            _ => 0x0102001b,
        });

        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private readonly int theme;
            private readonly AlertParams p = new();

            public Builder(Context context) : this(context, 0) { }

            public Builder(Context context, int themeResId)
            {
                this.context = context;
                theme = themeResId;
            }

            public Builder SetTitle(string title)
            {
                p.Title = title;
                return this;
            }

            public Builder SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());

            public Builder SetMessage(string message)
            {
                p.Message = message;
                return this;
            }

            public Builder SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());

            public Builder SetView(View view)
            {
                p.View = view;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                p.Cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                p.Buttons[DialogButtonType.Positive] = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                p.Buttons[DialogButtonType.Negative] = (text, handler);
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                p.Buttons[DialogButtonType.Neutral] = (text, handler);
                return this;
            }

            /// <summary>
            /// The builder's params object is shared with the dialog and only applied in OnCreate,
            /// so builder calls made after Create still reach it, unlike AndroidX, which applies
            /// them during Create.
            /// </summary>
            public AlertDialog Create() => new AlertDialog(context, theme, p);

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
