/*
 * Shows a full-height bottom sheet with a title and body chosen by boolean flags in the fragment
 * arguments. OnCreate reads the flags into fields, OnCreateView inflates the layout and fills the
 * text from them, and OnViewCreated opens the sheet fully expanded and locked against dragging.
 * The close button dismisses the sheet.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using Google.Android.Material.BottomSheet;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Activities;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Enums;
using System;

namespace SelveTor.Droid.JourneyMyAccount
{
	/// <summary>
	/// Create with an arguments Bundle that sets at most one of the three keys below to true; that
	/// flag picks the content.
	/// </summary>
	public class MyAccountBottomSheetFragment : BottomSheetDialogFragment
	{
		BottomSheetBehavior behavior;
		CustomWidgets.TextviewPrimary tv_title;
		CustomWidgets.TextviewPrimary tv_body;
		NestedScrollView scroll_view;
		#region Key
        public const string KeyTermsAndConditons = "key_terms_and_conditions";
		public const string KeyKnock = "key_knock_preference";
		public const string KeyTime = "key_time_preference";
        #endregion
		/// <summary>
		/// All three stay false when no arguments are supplied, which leaves the default text in
		/// place.
		/// </summary>
		bool isTermsAndConditions = false;
		bool isTime = false;
		bool isKnock = false;
		public MyAccountBottomSheetFragment()
		{
			// Required empty public constructor
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// This changes the soft input mode of the host activity's window, not just the
			// dialog's.
			Activity.Window.SetSoftInputMode(Android.Views.SoftInput.AdjustResize);
			if (Arguments != null)
			{
				// Bundle.GetBoolean returns false for a key that is absent, so callers only need
				// to set the flag they want.
				isTermsAndConditions = Arguments.GetBoolean(KeyTermsAndConditons);
				isKnock = Arguments.GetBoolean(KeyKnock);
				isTime = Arguments.GetBoolean(KeyTime);
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			ContextThemeWrapper newContext = new ContextThemeWrapper(Activity, Resource.Style.BottomSheetDialogThemeWithoutStyle);

			View view = inflater.CloneInContext(newContext).Inflate(Resource.Layout.fragment_more_bottom_sheet, container, false);

			LinearLayout main = (LinearLayout)view.FindViewById<LinearLayout>(Resource.Id.ll_view_main);
			// The main container's height is fixed to the value from DeviceHelper.GetHeight rather
			// than wrapping its content.
			LinearLayout.LayoutParams lP_main = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, DeviceHelper.GetHeight(Activity));
			main.LayoutParameters = lP_main;

			scroll_view = (NestedScrollView)view.FindViewById(Resource.Id.scroll_view);
			scroll_view.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

			Android.Widget.TextView button_close = (Android.Widget.TextView)view.FindViewById(Resource.Id.button_close);
			button_close.Text = StringResource.close;
			FontHelper.SetStyle(view.Context, button_close, StringResource.close, FontSizeType.Label, typeface: FontFaceType.Medium, color: ColorHelper.RedHexD40918);

			button_close.ContentDescription = AccessibilityResource.close;

			button_close.Click += BtnCloseClick;

			tv_title = (CustomWidgets.TextviewPrimary)view.FindViewById(Resource.Id.tv_order);
			// These styled strings are the fallback content, kept when no flag is set.
			FontHelper.SetStyle(view.Context, tv_title, StringResource.terms_and_conditions, FontSizeType.Heading2, typeface: FontFaceType.Semibold, color: ColorHelper.BlackHex2A2A2D);

			tv_body = (CustomWidgets.TextviewPrimary)view.FindViewById(Resource.Id.tv_body);
			FontHelper.SetStyle(view.Context, tv_body, StringResource.returning_a_covid19_home_test_kit, FontSizeType.Label, typeface: FontFaceType.Medium, color: ColorHelper.BlackHex2A2A2D);

			// The checks are ordered, so the first true flag wins: terms before knock, and knock
			// before time.
			if(isTermsAndConditions)
			{
				tv_title.Text = StringResource.use_of_accessibility;
				
				var description = StringResource.when_an_accessibility_requirement_is_saved_we_will_attempt_to_deliver_ ?? "";
				// Tapping the privacy policy text inside the description opens
				// PrivacyNoticeActivity with a slide up/down transition.
				var hyperlink = HyperlinkHelper.Create(description, StringResource.app_privacy_policy, () => TransitionHelper.StartActivity<PrivacyNoticeActivity>(Activity, FooterViewType.deliveries, TransitionAnimationType.SlideUpDown));

				if (description != null)
				{
					tv_body.SetTextLink(description, ColorHelper.BlackHex2A2A2D, ColorHelper.RedHexD40918  , hyperlink);
				}
			}
			else if(isKnock)
			{
				tv_title.Text = StringResource.knock_louder;
				tv_body.Text = StringResource.when_attempting_delivery_to_your_address_we_will_knock_more_loudly_;
			}
			else if(isTime)
			{
				tv_title.Text = StringResource.more_time_required;
				tv_body.Text = StringResource.when_attempting_delivery_to_your_address_after_knocking_;
			}
			return view;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// The behavior is only set when the dialog is a BottomSheetDialog; otherwise the field
			// stays null.
			if (Dialog is BottomSheetDialog dialog)
			{
				behavior = dialog.Behavior;
				behavior.State = BottomSheetBehavior.StateExpanded;
				// Starting expanded and turning off dragging stops the user from collapsing the
				// sheet with a swipe.
				behavior.Draggable = false;
			}
		}

		private void BtnCloseClick(object sender, EventArgs e)
		{
			Dismiss();
		}
	}
}
