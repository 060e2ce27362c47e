/*
 * Shows a full-height bottom sheet where the user enters a postcode to verify. VerifyClick first
 * checks the input locally: InputValidator requires a non-empty value matching a postcode pattern,
 * and the value is then normalized and checked again. The postcode is forwarded to VerifyPostcode
 * only when the host is a TrackAnItemResultActivity, with VerifyPostCodeCallbackAction as the
 * callback. That callback either dismisses the sheet on success or calls SetPostcodeErrorState
 * with the messages it received, which shows a tooltip dialog. Screen views, button presses and
 * errors are logged to Tealium, with separate anonymous and signed-in event families chosen by
 * LoginTokenHelper.IsAnonymousUser.
 */
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.Dialog;
using Google.Android.Material.TextField;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.tweetsharp;
using System;
using System.Collections.Generic;
using Fragment = AndroidX.Fragment.App.Fragment;
using Android.Animation;
using Google.Android.Material.BottomSheet;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Portable.SharedResources;

namespace SelveTor.Droid.JourneyTrackAnItem
{
	/// <summary>
	/// _rootView, postcode, iv_info and tv_view_info_dialog are set in OnCreateView and then used
	/// by the state setters, so those setters must not run before the view is created.
	/// </summary>
	public class VerifyPostcodeFragment : BottomSheetDialogFragment
	{
		Android.Views.View _rootView;
		VerifyPostcodeFragment postcodeFragment;
		TextviewPrimary tv_view_info_dialog;
		ImageView iv_info;
		MaterialTextInput postcode;
		InputValidator postcodeValidator;
		/// <summary>
		/// Logs the screen view before inflating, then styles the labels, builds the validated
		/// postcode input and wires Verify to VerifyClick and Close to a tracked Dismiss. It ends
		/// by putting the field in its normal, error-free state.
		/// </summary>
		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (Library.SelveTor.Shared.Encryption.LoginTokenHelper.IsAnonymousUser)
			{
				Library.SelveTor.Shared.Tealium.TealiumHelper.TrackView(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.Anon_TrackAnItemResultVerifyPostcode);
			}
			else
			{
				Library.SelveTor.Shared.Tealium.TealiumHelper.TrackView(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.TrackAnItemResultVerifyPostcode);
			}
			_rootView = inflater.Inflate(Resource.Layout.fragment_verify_postcode, container, false);
            var tv_verify_postcode = _rootView.FindViewById<TextviewPrimary>(Resource.Id.tv_verify_postcode);
            FontHelper.SetStyle(inflater.Context, tv_verify_postcode, Library.SelveTor.Portable.SharedResources.StringResource.verify_postcode, Library.SelveTor.Portable.Enums.FontSizeType.size32, Library.SelveTor.Portable.Enums.FontFaceType.Bold, ColorHelper.BlackHex000000);
            var tv_postcode = _rootView.FindViewById<TextviewPrimary>(Resource.Id.tv_postcode);
            FontHelper.SetStyle(inflater.Context, tv_postcode, Library.SelveTor.Portable.SharedResources.StringResource.postcode, Library.SelveTor.Portable.Enums.FontSizeType.size16, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            tv_view_info_dialog = _rootView.FindViewById<TextviewPrimary>(Resource.Id.tv_view_info_dialog);
            FontHelper.SetStyle(inflater.Context, tv_view_info_dialog,
                Library.SelveTor.Portable.SharedResources.StringResource.to_view_proof_of_delivery_please_, Library.SelveTor.Portable.Enums.FontSizeType.size16, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            tv_view_info_dialog.Visibility = ViewStates.Visible;
            var btn_verify = _rootView.FindViewById<ButtonPrimary>(Resource.Id.btn_verify);
			btn_verify.Text = Library.SelveTor.Portable.SharedResources.StringResource.verify;
			btn_verify.Click += VerifyClick;
			iv_info = _rootView.FindViewById<ImageView>(Resource.Id.iv_info1);
			iv_info.SetImageResource(Resource.Drawable.ic_exclamation);
			postcodeValidator = new InputValidator();
			// SetPostcodeNormalState is passed to the input as its action; that method reads
			// iv_info and _rootView, which are both assigned above.
			postcode = new MaterialTextInput(_rootView.FindViewById<TextInputLayout>(Resource.Id.postcodeTextInputLayoutpcl), _rootView.FindViewById<TextInputEditText>(Resource.Id.postcodeTextInputEditTextpcl), action: SetPostcodeNormalState);
			// Eight characters fits the longest spaced form the pattern below accepts, for example
			// SW1A 1AA (four characters, a space and three more).
			postcode.SetMaxLength(8);
			postcode.SetInputAllCaps();
			postcode.Input.Hint = Library.SelveTor.Portable.SharedResources.StringResource.e_g_n14an;
			postcode.SetKeyboardAllCaps();
			// The pattern is case-sensitive and accepts only capital letters, so it relies on the
			// caps settings above. Tracing SW1A 1AA: S is the leading letter, W1A matches the
			// letter-digit-alphanumeric option, the optional space follows, then the digit 1 and
			// the two closing letters AA. The closing letters may not be C, I, K, M, O or V.
			postcodeValidator.AddInput(postcode, new List<Validator<string>>
			{
				new StringNotEmptyValidator(null),
				new RegexMatchValidator("^[A-Z]([0-9]|[0-9][0-9]|[0-9][A-Z]|[A-Z][0-9]|[A-Z][0-9][0-9A-Z])\\s?[0-9][A-BD-HJLNP-UW-Z][A-BD-HJLNP-UW-Z]$", null)
			});
			var btn_close = _rootView.FindViewById<ButtonNoBackground>(Resource.Id.btn_close);
			btn_close.Text = Library.SelveTor.Portable.SharedResources.StringResource.close;
			FontHelper.SetStyle(inflater.Context, btn_close, Library.SelveTor.Portable.SharedResources.StringResource.close, Library.SelveTor.Portable.Enums.FontSizeType.size18, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.RedHexD40918);
			btn_close.ContentDescription = Library.SelveTor.Portable.SharedResources.AccessibilityResource.close;
			// Logs the close event in the anonymous or signed-in family before dismissing;
			// OnDismiss is not overridden here, so any other dismissal logs nothing.
			btn_close.Click += (object c, EventArgs e) => {
				if (Library.SelveTor.Shared.Encryption.LoginTokenHelper.IsAnonymousUser)
				{
					Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.Anon_TrackAnItemResultVerifyPostcode.CloseEvent);
				}
				else
				{
					Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.TrackAnItemResultVerifyPostcode.CloseEvent);
				}
				this.Dismiss();
			};
			// Sets the starting look: no error on the field and a grey info icon.
			SetPostcodeNormalState();
			return _rootView;
		}
		/// <summary>
		/// Fixes the sheet at 95% of the screen height, fully expanded, and turns off dragging so
		/// it cannot be swiped down. For example, on a 2000-pixel-high display the root view gets
		/// 1900 pixels. Nothing changes if Dialog is not a BottomSheetDialog.
		/// </summary>
		public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// Get the bottom sheet dialog
			var dialog = Dialog as BottomSheetDialog;
			if (dialog != null)
			{
				var behavior = dialog.Behavior;
				behavior.State = BottomSheetBehavior.StateExpanded;
				var height = (int)(Resources.DisplayMetrics.HeightPixels * 0.95);
				var layoutParams = view.LayoutParameters;
				layoutParams.Height = height;
				view.LayoutParameters = layoutParams;
				behavior.Draggable = false; 
			}
		}
		/// <summary>
		/// Two local checks run before any request is made: the validator, then IsValidPostcode on
		/// the text after FormatAndRemoveInvalidCharactersFromPostCode has rewritten the field.
		/// Failing either check logs the empty-postcode event (only when the text is blank) and
		/// shows the field error without a tooltip. On success, the result arrives later in
		/// VerifyPostCodeCallbackAction.
		/// </summary>
		void VerifyClick(object sender, EventArgs e)
		{
			
			postcodeValidator.Validate();
			if (postcodeValidator.IsValid)
			{
				// Writes the normalized text back into the field, so the value the user sees is
				// the one that is checked and sent.
				postcode.Input.Text = Library.SelveTor.Portable.Utils.Utilities.FormatAndRemoveInvalidCharactersFromPostCode(postcode.Input.Text);
				if (Library.SelveTor.Portable.Utils.Utilities.IsValidPostcode(postcode.Input.Text))
				{
					SetPostcodeNormalState();
					if (Activity is TrackAnItemResultActivity activity)
                    {
						activity.VerifyPostcode(postcode.Input.Text, VerifyPostCodeCallbackAction);
					}
						
				}
				else
				{
					TrackVerifyEmptyPostcodeEvent();
					SetPostcodeErrorState(false);
				}
			}
			else
			{
				TrackVerifyEmptyPostcodeEvent();
				SetPostcodeErrorState(false);
			}
		}

		/// <summary>
		/// Called by the host activity with the verification result. On success it logs the verify
		/// event, clears the error and closes the sheet. On failure it passes the messages and the
		/// return flag to SetPostcodeErrorState with postcodeEntered true, so a tooltip dialog is
		/// shown.
		/// </summary>
		void VerifyPostCodeCallbackAction(bool verified, TrackItemResultViewModel trackItemResultViewModel, string informationmessage = null,string dialogMessage = null,string dialogTitle = null,bool returnToTrackAnItemResultPage = false)
		{
			if (verified)
			{
				//Tealium: track event of VerifyPostcode on VerifyPostcode screen
				if (Library.SelveTor.Shared.Encryption.LoginTokenHelper.IsAnonymousUser)
				{
					Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.Anon_TrackAnItemResultVerifyPostcode.VerifyEvent);
				}
				else
				{
					Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.TrackAnItemResultVerifyPostcode.VerifyEvent);
				}
				SetPostcodeNormalState();
				this.Dismiss();

			}
			else
			{
				SetPostcodeErrorState(true, informationmessage, dialogMessage,dialogTitle,returnToTrackAnItemResultPage);
			}
		}

		public void ShowPostcodeValidation()
		{
			if (postcodeFragment == null)
			{
				postcodeFragment = new VerifyPostcodeFragment();
			}
		}

		/// <summary>
		/// Undoes the field and icon changes made by SetPostcodeErrorState, but leaves
		/// tv_view_info_dialog showing whatever text the last error put there.
		/// </summary>
		private void SetPostcodeNormalState()
		{
			//Remove error messages
			ViewHelper.SetValidHideError(_rootView.FindViewById<TextInputLayout>(Resource.Id.postcodeTextInputLayoutpcl), postcode);
			iv_info.SetColorFilter(ColorHelper.PlaceholderHintGreyHexC1C6C8);

		}

		/// <summary>
		/// The info text falls back in order: informationMessage, then the text already shown, then
		/// the default proof-of-delivery prompt. The field gets a single-space error message. The
		/// tooltip and its error event appear only when postcodeEntered is true, which only the
		/// verification callback passes. The tooltip's OK button logs again and closes the sheet
		/// when returnToTrackAnItemResultPage is set.
		/// </summary>
		private void SetPostcodeErrorState(bool postcodeEntered = true, string informationMessage = null,string dialogMessage = null,string dialogTitle = null,bool returnToTrackAnItemResultPage = false)
		{
			FontHelper.SetStyle(Activity, tv_view_info_dialog,
				informationMessage ?? tv_view_info_dialog.Text ?? Library.SelveTor.Portable.SharedResources.StringResource.to_view_proof_of_delivery_please_, Library.SelveTor.Portable.Enums.FontSizeType.size16, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
			iv_info.SetColorFilter(ColorHelper.RedHexD40918);
			ViewHelper.SetInvalidShowError(_rootView.FindViewById<TextInputLayout>(Resource.Id.postcodeTextInputLayoutpcl), postcode, " ");
			if (postcodeEntered) //Don't display the tooltip if no postcode was entered
			{
				TrackVerifyErrorEvent(dialogMessage);
				var tooltipDialog = new TooltipDialog(Activity, dialogTitle, dialogMessage);
				tooltipDialog.AddPositiveButton(Activity, StringResource.ok, () => {
					TrackOkErrorEvent(dialogMessage);
					if (returnToTrackAnItemResultPage) 
					{
						this.Dismiss();
					}
				});
				tooltipDialog.Show();
			}
		}

		/// <summary>
		/// Logs only when the field is blank or whitespace, so a non-empty but malformed postcode
		/// that fails validation is not tracked.
		/// </summary>
		private void TrackVerifyEmptyPostcodeEvent()
		{
			if (string.IsNullOrWhiteSpace(postcode?.Input?.Text))
			{
				if (Library.SelveTor.Shared.Encryption.LoginTokenHelper.IsAnonymousUser)
				{
					Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.Anon_TrackAnItemResultVerifyPostcodeErrorState.VerifyEmptyPostcodeEvent);
					return;
				}
				Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.TrackAnItemResultVerifyPostcodeErrorState.VerifyEmptyPostcodeEvent);
			}
		}

		/// <summary>
		/// Maps the dialog text to an OK-button event by case-insensitive substring, and the first
		/// match wins: two attempts left, then maximum attempts reached, then the server error
		/// text. A null, blank or unmatched message logs nothing. Each anonymous branch returns
		/// early so the signed-in event below it is not also sent.
		/// </summary>
		private void TrackOkErrorEvent(string dialogErrorMessage)
		{
			if (string.IsNullOrWhiteSpace(dialogErrorMessage))
				return;
			if (dialogErrorMessage.Contains(StringResource.you_have_2_attempts_left, StringComparison.OrdinalIgnoreCase))
			{
				if (Library.SelveTor.Shared.Encryption.LoginTokenHelper.IsAnonymousUser)
				{
					Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.Anon_TrackAnItemResultVerifyPostcodeErrorState.OkFirstAttemptEvent);
					return;
				}
				Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.TrackAnItemResultVerifyPostcodeErrorState.OkFirstAttemptEvent);
			}
			else if (dialogErrorMessage.Contains(StringResource.the_maximum_number_of_postcode_attempts, StringComparison.OrdinalIgnoreCase))
			{
				if (Library.SelveTor.Shared.Encryption.LoginTokenHelper.IsAnonymousUser)
				{
					Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.Anon_TrackAnItemResultVerifyPostcodeErrorState.OkLastAttemptEvent);
					return;
				}
				Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.TrackAnItemResultVerifyPostcodeErrorState.OkLastAttemptEvent);
			}
			else if (dialogErrorMessage.Contains(StringResource.something_went_wrong_we_cant_verify_your_postcode_, StringComparison.OrdinalIgnoreCase)) 
			{
				if (Library.SelveTor.Shared.Encryption.LoginTokenHelper.IsAnonymousUser)
				{
					Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.Anon_TrackAnItemResultVerifyPostcodeServerErrorDialog.OkEvent);
					return;
				}
				Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.TrackAnItemResultVerifyPostcodeServerErrorDialog.OkEvent);
			}
		}

		/// <summary>
		/// Uses the same three substring checks, in the same order, as TrackOkErrorEvent, but logs
		/// when the error first appears. The server-error case records a page view instead of an
		/// event, with the message passed through GetPageErrorMessage under the label
		/// Network/System Validation Error.
		/// </summary>
		private void TrackVerifyErrorEvent(string dialogErrorMessage)
		{
			if (string.IsNullOrWhiteSpace(dialogErrorMessage))
				return;
			if (dialogErrorMessage.Contains(StringResource.you_have_2_attempts_left, StringComparison.OrdinalIgnoreCase))
			{
				if (Library.SelveTor.Shared.Encryption.LoginTokenHelper.IsAnonymousUser)
				{
					Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.Anon_TrackAnItemResultVerifyPostcodeErrorState.VerifyFirstAttemptEvent);
					return;
				}
				Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.TrackAnItemResultVerifyPostcodeErrorState.VerifyFirstAttemptEvent);
			}
			else if (dialogErrorMessage.Contains(StringResource.the_maximum_number_of_postcode_attempts, StringComparison.OrdinalIgnoreCase))
			{
				if (Library.SelveTor.Shared.Encryption.LoginTokenHelper.IsAnonymousUser)
				{
					Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.Anon_TrackAnItemResultVerifyPostcodeErrorState.VerifyLastAttemptEvent);
					return;
				}
				Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.TrackAnItemResultVerifyPostcodeErrorState.VerifyLastAttemptEvent);
			}
			else if (dialogErrorMessage.Contains(StringResource.something_went_wrong_we_cant_verify_your_postcode_, StringComparison.OrdinalIgnoreCase))
			{
				if (Library.SelveTor.Shared.Encryption.LoginTokenHelper.IsAnonymousUser)
				{
					Library.SelveTor.Shared.Tealium.TealiumHelper.TrackView(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.Anon_TrackAnItemResultVerifyPostcodeServerErrorDialog, Library.SelveTor.Portable.Tealium.TealiumViewType.GetPageErrorMessage(dialogErrorMessage, "Network/System Validation Error"));
					return;
				}
				Library.SelveTor.Shared.Tealium.TealiumHelper.TrackView(Activity?.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.TrackAnItemResultVerifyPostcodeServerErrorDialog, Library.SelveTor.Portable.Tealium.TealiumViewType.GetPageErrorMessage(dialogErrorMessage, "Network/System Validation Error"));
			}
		}
	}
}
