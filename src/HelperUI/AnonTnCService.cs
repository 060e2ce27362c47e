/*
 * Gates an action behind agreement to the terms of use and privacy policy: when both stored flags
 * are set the action runs at once, otherwise a tooltip dialog asks for agreement. The dialog
 * message carries two links that open the terms and privacy screens over it, and Agree stores both
 * flags before running the action. RegisterTnCService uses this with registration as the action.
 */
using System;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;

namespace SelveTor.Droid.HelperUI
{
    /// <summary>
    /// Runs onAgreed once the user has agreed to the app's terms of use and privacy policy. The
    /// agreement is asked for once per install; declining leaves the user where they are.
    /// </summary>
    public class AnonTnCService
    {
        private readonly BaseActivity activity;
        private readonly Action onAgreed;

        public AnonTnCService(BaseActivity activity, Action onAgreed)
        {
            this.activity = activity;
            this.onAgreed = onAgreed;
        }

        public void CheckAgreedTnC()
        {
            // Both flags must be set; one alone still shows the dialog, and agreeing then sets
            // both.
            if (PreferencesHelper.GetAgreedTnC(activity) && PreferencesHelper.GetAgreedPrivacyPolicy(activity))
            {
                onAgreed?.Invoke();
                return;
            }
            string message = StringResource.to_continue_please_agree_to_our_;
            var dialog = new TooltipDialog(activity, StringResource.terms_and_conditions, message, new[]
            {
                HyperlinkHelper.Create(message, StringResource.app_terms_of_use, () => TransitionHelper.StartActivity<TermsOfUseActivity>(activity, FooterViewType.None, TransitionAnimationType.SlideUpDown)),
                HyperlinkHelper.Create(message, StringResource.app_privacy_policy, () => TransitionHelper.StartActivity<PrivacyNoticeActivity>(activity, FooterViewType.None, TransitionAnimationType.SlideUpDown))
            });
            dialog.AddPositiveButton(activity, StringResource.agree, () =>
            {
                // The flags are saved before onAgreed runs, so a later call skips the dialog even
                // when the action throws.
                PreferencesHelper.SetAgreedTnC(activity, true);
                PreferencesHelper.SetAgreedPrivacyPolicy(activity, true);
                onAgreed?.Invoke();
            });
            // The negative button has no callback, so cancelling only closes the dialog and
            // onAgreed does not run.
            dialog.AddNegativeButton(activity, StringResource.cancel);
            dialog.Show();
        }
    }
}
