/*
 * Holds a pending navigation behind a confirmation dialog. When HoldAction runs, the dialog
 * appears on whatever activity is current at that moment. The positive button raises
 * ReleaseHandler so the owner can continue, and the negative button has no action. ReleaseHandler
 * must be set before the positive button is tapped, because it is invoked without a null check.
 */
using System;
using Android.Content;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Interface;

namespace SelveTor.Droid.HelperGeneral
{
    public class NavigateAwayDialogHold : IExecuteHold
    {
        private readonly DialogOptions dialogOptions;

        public Action HoldAction { get; set; }
        public EventHandler ReleaseHandler { get; set; }

        public NavigateAwayDialogHold(DialogOptions dialogOptions)
        {
            this.dialogOptions = dialogOptions;
            HoldAction = ShowNavigateAwayDialog;
        }

        private void ShowNavigateAwayDialog()
        {
            // The activity is looked up each time the hold runs, not when the hold is built, so
            // the dialog attaches to the screen in front at that point.
            var activity = ((App)Android.App.Application.Context).GetCurrentActivity();
            var dialog = new TooltipDialog(activity, dialogOptions.Title, dialogOptions.Body);
            dialog.AddPositiveButton(activity, dialogOptions.ReleaseHoldActionName,
                () => { ReleaseHandler.Invoke(this, new EventArgs()); });
            dialog.AddNegativeButton(activity, dialogOptions.NegativeActionName, null);
            dialog.Show();
        }
    }
}
