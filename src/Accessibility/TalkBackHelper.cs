using System;
using System.Text;
using System.Text.RegularExpressions;
using Android.AccessibilityServices;
using Android.Content;
using Android.Views;
using Android.Views.Accessibility;
using LibrarySelveTorSharedHelperDelayHelper = Library.SelveTor.Shared.Helper.DelayHelper;

namespace SelveTor.Droid.Accessibility
{
    public class TalkBackHelper
    {
		/// <summary>
		/// Dispatches accessibility events from the current or specified View. 
		/// Use to move focus at a specific point in the application flow.
		/// </summary>
		/// <param name="view">
		/// Accessibility relevant view. Would be handled only if there is a 
		/// screen reader running in the background, otherwise - skipped.
		/// </param>
		public static void SendFocus(View view)
		{
			// Post defers the work until the view's queued messages run. The delay then gives the
			// screen reader time before focus is requested.
			view?.Post(() =>
			{
				LibrarySelveTorSharedHelperDelayHelper.Delay(800, () =>
				{
					// Hover enter is what makes the screen reader move its focus onto this view.
					view?.SendAccessibilityEvent(EventTypes.ViewHoverEnter);
				});
			});
		}

		/// <summary>
		/// Converts specific tokens to words to be read by text to speech engines
		/// </summary>
		/// <param name="time">Time containing 'm' and 's' unit tokens</param>
		public static string ReadTime(string time)
		{
			StringBuilder stringBuilder = new StringBuilder(time);
			// Replacing "s" first keeps the "s" inside "minutes" from being rewritten. Any other
			// "s" or "m" in the input is replaced too.
			stringBuilder.Replace("s", "seconds");
			stringBuilder.Replace("m", "minutes");

			return stringBuilder.ToString();
		}

		public static string ReadNumbersByOne(string text)
		{
			// Null and empty input are returned unchanged.
			if (!string.IsNullOrEmpty(text))
			{
				// Appends a space after every character, including the last: "123" becomes "1 2 3
				// ".
				return Regex.Replace(text, ".{1}", "$0 ");
			}

			return text;
		}

		public static bool IsActive(Context context)
		{
			// Only services giving spoken feedback count, so other accessibility tools alone leave
			// this false.
			if (context.GetSystemService("accessibility") is AccessibilityManager accessibilityManager && accessibilityManager.IsEnabled)
			{
				var enabledServices = accessibilityManager.GetEnabledAccessibilityServiceList(FeedbackFlags.Spoken);
				if (enabledServices?.Count > 0)
					return true;
			}

			return false;
		}

		public static string SuffixTalkbackPause(string text)
		{
			// The trailing comma makes the speech engine pause before the next text.
			return text + ",";
		}
	}

	/// <summary>
	/// TextViews get an explicit Focus action so the screen reader can land on them.
	/// </summary>
	public class NoDoubleClickAnnouncementDelegate : View.AccessibilityDelegate
	{
		public override void OnInitializeAccessibilityNodeInfo(View v, AccessibilityNodeInfo info)
		{
			base.OnInitializeAccessibilityNodeInfo(v, info);

			if (v is Android.Widget.TextView)
			{
				info.AddAction(Android.Views.Accessibility.Action.Focus);
			}
		}
	}
}
