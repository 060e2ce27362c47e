// Stand-in for AndroidX Fragment: DialogFragment. Its dialog (OnCreateDialog) is made before OnCreateView, holds the
// fragment's view, shows from OnStart to OnStop and is dismissed with the fragment.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace AndroidX.Fragment.App
{
    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        public const int StyleNoTitle = 1;

        private bool cancelable = true;
        private bool dismissed;

        public DialogFragment() { }

        public DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }

        public int Theme { get; private set; }

        public bool Cancelable
        {
            get => cancelable;
            set
            {
                cancelable = value;
                Dialog?.SetCancelable(value);
            }
        }

        /// <summary>
        /// The style is ignored here, while AndroidX also applies it; for example, StyleNoTitle
        /// drops the dialog's title.
        /// </summary>
        public void SetStyle(int style, int theme) => Theme = theme;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(RequireContext(), Theme);

        public virtual void OnCancel(IDialogInterface dialog) { }

        /// <summary>The dialog went away (Back, a button, Dismiss): the fragment is removed too.</summary>
        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!dismissed)
            {
                Dismiss();
            }
        }

        public void Show(FragmentManager manager, string tag)
        {
            dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public int Show(FragmentTransaction transaction, string tag)
        {
            dismissed = false;
            transaction.Add(this, tag);
            return transaction.Commit();
        }

        public void Dismiss()
        {
            if (dismissed)
            {
                return;
            }
            dismissed = true;
            Dialog?.Dismiss();
            if (Manager != null && !Removing && !Manager.PopBackStackOf(this))
            {
                Manager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
            }
        }

        internal override void PrepareView()
        {
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(cancelable);
            Dialog.SetOnCancelListener(this);
            Dialog.SetOnDismissListener(this);
        }

        internal override void ViewReady()
        {
            if (View != null)
            {
                Dialog.SetContentView(View);
                View.LayOutUnsized();
            }
        }

        internal override void ViewDestroyed()
        {
            dismissed = true;
            Dialog?.Dismiss();
            Dialog = null;
        }

        public override void OnStart()
        {
            base.OnStart();
            if (!dismissed)
            {
                Dialog?.Show();
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            Dialog?.Hide();
        }
    }
}
