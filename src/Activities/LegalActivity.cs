/*
 * Lists four rows for the title-and-rows base screen, each with a title and an Action that opens a
 * page. In order they are: the accessibility statement, the app terms of use, the app privacy
 * policy and the cookie policy.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// Accessibility and legal: the accessibility statement, the app's terms of use, privacy
    /// policy and cookie policy.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class LegalActivity : BaseTitleDescriptionListOfRowsActivity
    {
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override string GetTitle() => StringResource.accessibility_and_legal;

        protected override List<RecyclerViewRowTitleDescription> GetRowsDefinition()
        {
            return new List<RecyclerViewRowTitleDescription>
            {
                new RecyclerViewRowTitleDescription
                {
                    // The accessibility row opens with this screen's own footer type. The other
                    // three rows open with FooterViewType.None and a slide up/down animation.
                    Title = StringResource.accessibility,
                    Action = () => TransitionHelper.StartActivity<AccessibilityActivity>(this, thisViewType)
                },
                new RecyclerViewRowTitleDescription
                {
                    Title = StringResource.app_terms_of_use,
                    Action = () =>
                    {
                        // Only the terms row records an analytics event, and it does so before
                        // opening the page.
                        TealiumHelper.TrackEvent(Application, TealiumViewType.More.AppTermsOfUseEvent);
                        TransitionHelper.StartActivity<TermsOfUseActivity>(this, FooterViewType.None, TransitionAnimationType.SlideUpDown);
                    }
                },
                new RecyclerViewRowTitleDescription
                {
                    Title = StringResource.app_privacy_policy,
                    Action = () => TransitionHelper.StartActivity<PrivacyNoticeActivity>(this, FooterViewType.None, TransitionAnimationType.SlideUpDown)
                },
                new RecyclerViewRowTitleDescription
                {
                    Title = StringResource.cookie_policy,
                    Action = () => TransitionHelper.StartActivity<CookiesActivity>(this, FooterViewType.None, TransitionAnimationType.SlideUpDown)
                }
            };
        }
    }
}
