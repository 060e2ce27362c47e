using System;
using System.Collections.Generic;

namespace Library.SelveTor.Shared.Helper
{
    /// <summary>
    /// A banner shown over the current screen. Banners queue: one shows at a time, goes after a
    /// while (or when tapped or dismissed), and the next one follows.
    /// </summary>
    public abstract class ToastDialogBase
    {
        public const int ToastDisplayMillis = 5000;
        public const int ToastAnimationExitMillis = 300;

        private static readonly Queue<ToastDialogBase> queue = new();
        private static ToastDialogBase current;

        private readonly Action tapAction;
        private readonly Action dismissAction;
        private bool dismissing;

        public string Title { get; }

        public string Message { get; }

        protected ToastDialogBase(string title, string message, Action tapAction, Action dismissAction = null)
        {
            Title = title;
            Message = message;
            this.tapAction = tapAction;
            this.dismissAction = dismissAction;
        }

        /// <summary>
        /// Shows the banner now, or after the ones already queued.
        /// </summary>
        public void Show()
        {
            if (current != null)
            {
                queue.Enqueue(this);
                return;
            }
            current = this;
            ShowToastAnimationStart();
            ShowImmediately();
        }

        protected abstract void ShowImmediately();

        protected abstract void ShowToastAnimationStart();

        /// <summary>
        /// Once shown, the banner stays for ToastDisplayMillis unless it goes sooner.
        /// </summary>
        protected void ShowToastAnimationComplete(object sender, EventArgs e)
        {
            DelayHelper.Delay(ToastDisplayMillis, DismissThenDestroy);
        }

        protected abstract void HideToastAnimationStart(object sender, EventArgs e);

        protected void HideToastAnimationComplete()
        {
            Destroy(true);
        }

        protected void Tap()
        {
            tapAction?.Invoke();
        }

        /// <summary>
        /// Dismisses the banner once; its exit then destroys it.
        /// </summary>
        protected void DismissThenDestroy()
        {
            if (dismissing || current != this)
            {
                return;
            }
            dismissing = true;
            Dismiss();
        }

        protected abstract void Dismiss();

        protected virtual void Destroy(bool showNextToast)
        {
            if (current != this)
            {
                return;
            }
            current = null;
            dismissAction?.Invoke();
            if (showNextToast && queue.Count > 0)
            {
                queue.Dequeue().Show();
            }
        }
    }
}
