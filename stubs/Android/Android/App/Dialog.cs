// Stand-in for the Android platform: android.app.Dialog, shown as a StandIn.Layer over the activity that shows it.
// Back cancels it when it is cancelable.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private bool created;
        private bool cancelable = true;
        private Android.Views.Window window;
        private IDialogInterfaceOnShowListener onShow;
        private IDialogInterfaceOnDismissListener onDismiss;
        private IDialogInterfaceOnCancelListener onCancel;

        public Dialog(Context context) : this(context, 0) { }

        /// <summary>
        /// The theme resource id is ignored in this stub, unlike Android, which applies that theme
        /// to the dialog's window.
        /// </summary>
        public Dialog(Context context, int themeResId)
        {
            Context = context;
            Layer = new StandIn.Layer { Kind = "dialog" };
        }

        protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; }

        public bool IsShowing { get; private set; }

        internal StandIn.Layer Layer { get; set; }

        public Android.Views.Window Window => window ??= new Android.Views.Window(Context);

        /// <summary>The dialog's content frame; the layer shows the window's DecorView.</summary>
        internal ViewGroup Content => Window.Content;

        public event EventHandler ShowEvent;

        public event EventHandler DismissEvent;

        public event EventHandler CancelEvent;

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnStop() { }

        public virtual void SetContentView(View view)
        {
            while (Content.ChildCount > 0)
            {
                Content.RemoveView(Content.GetChildAt(0));
            }
            Content.AddView(view);
        }

        public void SetContentView(int layoutResID)
        {
            while (Content.ChildCount > 0)
            {
                Content.RemoveView(Content.GetChildAt(0));
            }
            LayoutInflater.From(Context).Inflate(layoutResID, Content, true);
        }

        public T FindViewById<T>(int id) where T : View
        {
            EnsureCreated();
            return window?.DecorView.FindViewById<T>(id);
        }

        public void SetTitle(string title) => Layer.Title = title;

        public virtual void SetCancelable(bool flag)
        {
            cancelable = flag;
            Layer.Back = flag ? Cancel : null;
        }

        /// <summary>
        /// Has an empty body in this stub, so a touch outside never cancels the dialog, unlike
        /// Android, where passing true makes such a touch cancel a cancelable dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }

        public void SetOnShowListener(IDialogInterfaceOnShowListener listener) => onShow = listener;

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => onDismiss = listener;

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => onCancel = listener;

        private void EnsureCreated()
        {
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
        }

        public virtual void Show()
        {
            if (IsShowing)
            {
                StandIn.Screen.Show(Layer);
                return;
            }
            EnsureCreated();
            IsShowing = true;
            Layer.Root = Window.DecorView;
            Layer.Owner = (Context as Activity) ?? StandIn.Activities.Top;
            Layer.Back = cancelable ? Cancel : null;
            StandIn.Screen.Show(Layer);
            OnStart();
            onShow?.OnShow(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Hide()
        {
            if (IsShowing)
            {
                StandIn.Screen.Hide(Layer);
            }
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            StandIn.Screen.Hide(Layer);
            window?.DecorView.DispatchDetached();
            OnStop();
            onDismiss?.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            onCancel?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }
}
