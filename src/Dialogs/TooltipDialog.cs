/*
 * Builds a modal tooltip dialog from one of three layouts: plain, with an external-link button
 * row, or with an image and a second message. All three constructors store the keep-open flag and
 * then funnel into CreateDialogView. That method fills the title, messages, bold runs or
 * hyperlinks, image, optional mandatory text input and link text, and picks which pair of views
 * becomes the positive and negative buttons. The chosen buttons are kept in fields so
 * AddPositiveButton and AddNegativeButton can wire them after construction. The static Show and
 * ShowOkDialog build and display a dialog in one call, and AdjustWindowWidth sizes the window from
 * the activity's width.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using System;
using System.Linq;
using System.Threading.Tasks;
using Orientation = Android.Content.Res.Orientation;
using Resource = SelveTor.Droid.Resource;

namespace SelveTor.Droid.Dialogs
{
    public class TooltipDialog : Dialog
    {
        /// <summary>
        /// Read both by CreateDialogView, which wires a default positive handler only when it is
        /// false, and at click time inside each positive handler; it must be set before
        /// CreateDialogView runs.
        /// </summary>
        private readonly bool _keepDialogOpenOnPositiveButtonClick;
        /// <summary>
        /// Set by CreateDialogView from whichever layout was inflated; if it stays null, the Add
        /// methods do nothing.
        /// </summary>
        private Button button;

        /// <summary>
        /// Hidden at construction and shown only when AddNegativeButton is called.
        /// </summary>
        private Button btn_negative;

        /// <summary>
        /// Non-null only when the mandatory input was requested and found in the layout; callers
        /// read the typed text from it.
        /// </summary>
        public OutlineEditTextPrimary TextInputMandatory;

        public static void Show(Context context, string title, string message, HyperlinkHelper messageHyperlink = null, string btnText = null)
        {
            // The constructor has already wired the positive button to Dismiss with btnText, or
            // the ok string when btnText is null.
            var dialog = new TooltipDialog(context, title, message, messageHyperlink, btnText);
            dialog.Show();
        }

        public static void ShowOkDialog(Context context, string title, string message, Action positiveButtonAction = null)
        {
            var dialog = new TooltipDialog(context, title, message);
            // Adds a second Click handler on top of the one wired in the constructor; both
            // dismiss, and this one then runs positiveButtonAction.
            dialog.AddPositiveButton(context, StringResource.ok, positiveButtonAction);
            dialog.Show();
        }

        public TooltipDialog(Context context, string title = null, string message = null, HyperlinkHelper hyperlink = null, string btnText = null, bool externalLinkButton = false, bool keepDialogOpenOnPositiveButtonClick = false, string linkText = null,
            Action linkAction = null, bool isNotDismissedWhenClickedOutside = false, string[] boldArray = null, bool primaryExternalLink = false, bool shouldDismissLinkAction = false, bool descriptionHasImage = false, bool hasMultipleParagraphs = false) : base(context)
        {
            _keepDialogOpenOnPositiveButtonClick = keepDialogOpenOnPositiveButtonClick;
            // A single hyperlink is wrapped in an array; a null hyperlink gives an array holding
            // null, which CreateDialogView treats as no link. The mandatory text input is always
            // off for this constructor.
            CreateDialogView(context, title, message, new[] { hyperlink }, btnText, externalLinkButton, false, linkText, linkAction, isNotDismissedWhenClickedOutside, boldArray, primaryExternalLink, descriptionHasImage, shouldDismissLinkAction: shouldDismissLinkAction, hasMultipleParagraphs: hasMultipleParagraphs);
        }

        /// <summary>
        /// The only constructor that can show the mandatory text input; no button text is passed,
        /// so the default button shows the ok string.
        /// </summary>
        public TooltipDialog(Context context, string title, string message, HyperlinkHelper[] messageHyperlinks, bool showTextInputMandatory = false, bool keepDialogOpenOnPositiveButtonClick = false, string linkText = null, Action linkAction = null, bool shouldDismissLinkAction = false) : base(context)
        {
            _keepDialogOpenOnPositiveButtonClick = keepDialogOpenOnPositiveButtonClick;
            CreateDialogView(context, title, message, messageHyperlinks, showTextInputMandatory: showTextInputMandatory, linkText: linkText, linkAction: linkAction, shouldDismissLinkAction: shouldDismissLinkAction);
        }

        public TooltipDialog(Context context, string title, string message, string message2, HyperlinkHelper messageHyperlink = null, string btnText = null, bool externalLinkButton = false, bool keepDialogOpenOnPositiveButtonClick = false, string linkText = null, Action linkAction = null,
            bool isNotDismissedWhenClickedOutside = false, string[] boldArray = null, bool primaryExternalLink = false, bool imageToolTip = false, int image = 0, bool boldMessage2 = false, bool shouldDismissLinkAction = false) : base(context)
        {
            _keepDialogOpenOnPositiveButtonClick = keepDialogOpenOnPositiveButtonClick;
            // Passes message2, the image resource and boldMessage2 through to the image-tooltip
            // layout path.
            CreateDialogView(context, title, message, new[] { messageHyperlink }, btnText, externalLinkButton, false, linkText, linkAction, isNotDismissedWhenClickedOutside, boldArray, primaryExternalLink, imageToolTip, image, message2, boldMessage2, shouldDismissLinkAction);
        }

        /// <summary>
        /// Each call appends another Click handler, and earlier handlers stay attached and run too.
        /// The handler dismisses first unless keep-open is set, then runs onClick, then returns
        /// accessibility focus when the context is a BaseActivity.
        /// </summary>
        public void AddPositiveButton(Context context, string buttonTitle, Action onClick = null)
        {
            if (button != null)
            {
                button.Text = buttonTitle;
                button.Click += (c, e) =>
                {
                    if (!_keepDialogOpenOnPositiveButtonClick)
                        Dismiss();

                    onClick?.Invoke();
                    (context as BaseActivity)?.SetAccessibilityFocusView();
                };
            }
        }

        /// <summary>
        /// Async variant: the dialog is dismissed before the task is awaited, so it closes at once,
        /// and accessibility focus is restored only after the task completes.
        /// </summary>
        public void AddPositiveButton(Context context, string buttonTitle, Func<Task> onClickAsync)
        {
            if (button != null)
            {
                button.Text = buttonTitle;
                button.Click += async (c, e) =>
                {
                    if (!_keepDialogOpenOnPositiveButtonClick)
                        Dismiss();

                    if (onClickAsync != null)
                        await onClickAsync();

                    (context as BaseActivity)?.SetAccessibilityFocusView();
                };
            }
        }

        /// <summary>
        /// Makes the hidden negative button visible. Unlike the positive button, it always
        /// dismisses, whatever the keep-open flag says.
        /// </summary>
        public void AddNegativeButton(Context context, string buttonTitle, Action onClick = null)
        {
            if (btn_negative != null)
            {
                btn_negative.Visibility = ViewStates.Visible;
                btn_negative.Text = buttonTitle;
                btn_negative.Click += (c, e) =>
                {
                    Dismiss();
                    onClick?.Invoke();
                    (context as BaseActivity)?.SetAccessibilityFocusView();
                };
            }
        }

        private void CreateDialogView(Context context, string title, string message, HyperlinkHelper[] messageHyperlinks, string btnText = null, bool externalLinkButton = false, bool showTextInputMandatory = false, string linkText = null, Action linkAction = null,
            bool isNotDismissedWhenClickedOutside = false, string[] boldArray = null, bool primaryExternalLink = false, bool imageToolTipLayout = false, int image = 0, string message2 = "", bool boldMessage2 = false, bool shouldDismissLinkAction = false, bool hasMultipleParagraphs = false)
        {
            // The window title is the accessibility dialog_open string, which screen readers can
            // announce, not the visible title.
            SetTitle(AccessibilityResource.dialog_open);

            View contentView;

            // externalLinkButton takes precedence over imageToolTipLayout when both are true.
            if (externalLinkButton)
                contentView = LayoutInflater.From(context)?.Inflate(Resource.Layout.view_tooltip_with_external_link, null);
            else if (imageToolTipLayout)
                contentView = LayoutInflater.From(context)?.Inflate(Resource.Layout.view_image_tooltip, null);
            else
                contentView = LayoutInflater.From(context)?.Inflate(Resource.Layout.view_tooltip, null);

            // If inflation fails, the content steps are skipped, but the window background, width
            // and cancel settings below still apply.
            if (contentView != null)
            {
                SetContentView(contentView);

                var viewTitle = contentView.FindViewById<TextviewPrimary>(Resource.Id.viewTitle);
                if (viewTitle != null)
                {
                    // A blank or whitespace-only title hides the title view instead of leaving an
                    // empty gap.
                    if (!string.IsNullOrWhiteSpace(title))
                    {
                        FontHelper.SetStyle(context, viewTitle, title, FontSizeType.RMFontSize24, FontFaceType.RMMedium, ColorHelper.BlackHex2A2A2D);
                        viewTitle.ContentDescription = title;
                    }
                    else
                        viewTitle.Visibility = ViewStates.Gone;
                }

                var viewMessage = contentView.FindViewById<TextviewPrimary>(Resource.Id.viewMessage);

                if (viewMessage != null)
                {
                    // Multi-paragraph text is start-aligned; single blocks are centered.
                    viewMessage.Gravity = hasMultipleParagraphs ? GravityFlags.Start : GravityFlags.Center;

                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        // Links apply only when the first array element is non-null; for example,
                        // new[] { null } falls through to plain text.
                        if (messageHyperlinks?.FirstOrDefault() != null)
                        {
                            viewMessage.SetTextLink(message, ColorHelper.BlackHex2A2A2D, ColorHelper.RedHexD40918, messageHyperlinks);
                            // Clears the highlight drawn behind a pressed link.
                            viewMessage.SetHighlightColor(ColorHelper.ClearHex00FFFFFF);
                        }
                        else
                        {
                            viewMessage.Text = message;

                            // boldArray applies to the first message only when boldMessage2 is
                            // false; with boldMessage2 true, the bold runs go to message2 instead
                            // and this message gets the plain style.
                            if (boldArray != null && !boldMessage2)
                                FontHelper.SetStyleBoldArray(context, viewMessage, message, FontSizeType.RMFontSize16, FontFaceType.RMRegular, ColorHelper.BlackHex2A2A2D, boldArray);
                            else
                                FontHelper.SetStyle(context, viewMessage, message, FontSizeType.RMFontSize16, FontFaceType.RMRegular, ColorHelper.BlackHex2A2A2D);
                        }

                        viewMessage.ContentDescription = message;
                    }
                    else
                        viewMessage.Visibility = ViewStates.Gone;
                }

                // viewMessage2 exists only in the image-tooltip layout, so it is looked up only on
                // that path.
                if (imageToolTipLayout)
                {
                    var viewMessage2 = contentView.FindViewById<TextviewPrimary>(Resource.Id.viewMessage2);
                    viewMessage2.Gravity = GravityFlags.Left;
                    if (!string.IsNullOrWhiteSpace(message2))
                    {
                        if (messageHyperlinks?.FirstOrDefault() != null)
                        {
                            viewMessage2.SetTextLink(message, ColorHelper.BlackHex2A2A2D, ColorHelper.RedHexD40918, messageHyperlinks);
                            viewMessage2.SetHighlightColor(ColorHelper.ClearHex00FFFFFF);
                        }
                        else
                        {
                            viewMessage2.Text = message2;

                            if (boldArray != null && boldMessage2)
                                FontHelper.SetStyleBoldArray(context, viewMessage2, message2, FontSizeType.RMFontSize16, FontFaceType.RMRegular, ColorHelper.BlackHex2A2A2D, boldArray);
                            else
                                FontHelper.SetStyle(context, viewMessage2, message2, FontSizeType.RMFontSize16, FontFaceType.RMRegular, ColorHelper.BlackHex2A2A2D);
                        }

                        viewMessage2.ContentDescription = message2;
                    }
                    else
                        viewMessage2.Visibility = ViewStates.Gone;
                }

                if (imageToolTipLayout)
                {
                    var imageTooltip = contentView.FindViewById<ImageView>(Resource.Id.imageTooltip);
                    if (imageTooltip != null)
                    {
                        // An image of 0, the default, means none; the layout's own image is then
                        // left as it is.
                        if (image > 0)
                            imageTooltip.SetImageResource(image);
                    }
                }

                // Three button setups exist: external-link row with the normal pair, external-link
                // row with the alternate primary pair (the normal pair hidden), or the plain
                // layout's pair.
                if (externalLinkButton)
                {
                    if (!primaryExternalLink)
                    {
                        button = contentView.FindViewById<ButtonPrimary>(Resource.Id.button);
                        btn_negative = contentView.FindViewById<RMButtonSecondary>(Resource.Id.buttonExternalLink);
                    }
                    else
                    {
                        button = contentView.FindViewById<RMButtonPrimary>(Resource.Id.buttonExternalLinkPrimary);
                        button.Visibility = ViewStates.Visible;
                        btn_negative = contentView.FindViewById<RMButtonSecondary>(Resource.Id.buttonExternalLinkPrimary2);
                        contentView.FindViewById<ButtonPrimary>(Resource.Id.button).Visibility = ViewStates.Gone;
                        contentView.FindViewById<RMButtonSecondary>(Resource.Id.buttonExternalLink).Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    btn_negative = contentView.FindViewById<ButtonSecondary>(Resource.Id.buttonExternalLink);
                    button = contentView.FindViewById<ButtonPrimary>(Resource.Id.button);
                }

                // The negative button stays hidden until AddNegativeButton shows it.
                if (btn_negative != null)
                    btn_negative.Visibility = ViewStates.Gone;

                // With keep-open set, no default handler or text is wired, so the caller must call
                // AddPositiveButton for the button to do anything.
                if (!_keepDialogOpenOnPositiveButtonClick)
                    AddPositiveButton(context, btnText ?? StringResource.ok, Dismiss);

                // TalkBack focus goes to the title if one was given, otherwise to the message,
                // otherwise to the positive button.
                if (!string.IsNullOrEmpty(title))
                    TalkBackHelper.SendFocus(viewTitle);
                else if (!string.IsNullOrEmpty(message))
                    TalkBackHelper.SendFocus(viewMessage);
                else
                    TalkBackHelper.SendFocus(button);

                // Looked up on the dialog itself after SetContentView, not on contentView; layouts
                // without this view skip the whole block.
                var viewTextInputMandatory = FindViewById<TextInputLayout>(Resource.Id.textInputMandatory);

                if (viewTextInputMandatory != null)
                {
                    if (showTextInputMandatory)
                    {
                        viewTextInputMandatory.SetBoxStrokeWidthResource(Resource.Dimension.booking_availability_stroke_width);
                        viewTextInputMandatory.SetBoxStrokeWidthFocusedResource(Resource.Dimension.booking_availability_stroke_width);

                        TextInputMandatory = viewTextInputMandatory.FindViewById<OutlineEditTextPrimary>(Resource.Id.editTextMandatory);
                        if (TextInputMandatory != null)
                        {
                            TextInputMandatory.SetLineStyle(null, false, false);

                            if (button != null)
                            {
                                TextInputMandatory.AddTextChangedListener(new EnableButtonWhenThereIsTextWatcherHelper(button));
                                // The positive button starts disabled; the text watcher attached
                                // with it is what can enable it as the user types.
                                button.Enabled = false;
                            }
                        }
                    }
                    else
                        viewTextInputMandatory.Visibility = ViewStates.Gone;
                }

                var textViewLink = contentView.FindViewById<TextviewPrimary>(Resource.Id.viewTextLink);
                if (textViewLink != null)
                {
                    // The link shows only with both an action and non-blank text; with
                    // shouldDismissLinkAction, the dialog is dismissed before the action runs.
                    if (linkAction != null && !string.IsNullOrWhiteSpace(linkText))
                    {
                        textViewLink.Visibility = ViewStates.Visible;
                        textViewLink.SetTextLink(linkText, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, shouldDismissLinkAction ? () => { Dismiss(); linkAction?.Invoke(); } : linkAction, FontSizeType.RMFontSize16, true, true);
                    }
                    else
                        textViewLink.Visibility = ViewStates.Gone;
                }
            }

            // A clear window background leaves only the inflated layout visible, with no default
            // dialog frame.
            Window?.SetBackgroundDrawable(new ColorDrawable(ColorHelper.ClearHex00FFFFFF));
            AdjustWindowWidth(context);

            // Blocks both the back press and outside taps, so only the dialog's own buttons or
            // link can close it.
            if (isNotDismissedWhenClickedOutside)
            {
                SetCancelable(false);
                SetCanceledOnTouchOutside(false);
            }
        }

        /// <summary>
        /// Width is the activity width minus twice the spacer dimension; for example, a 1080 width
        /// with a 24 spacer gives 1080 − 48 = 1032. In landscape with ScreenWidthDp above 450, half
        /// the width is used: a 2340 width gives 1170 − 48 = 1122. Height always wraps its content.
        /// </summary>
        public void AdjustWindowWidth(Context context)
        {
            var marginWidth = (int)context.GetDimension(Resource.Dimension.spacer_medium_xx_large) * 2;

            // For a non-Activity context the window keeps its default size.
            if (context is Activity activity)
            {
                var width = activity.GetWidth() - marginWidth;
                var configuration = activity.Resources.Configuration;

                if (configuration != null && configuration.Orientation == Orientation.Landscape && configuration.ScreenWidthDp > 450)
                    width = (activity.GetWidth() / 2) - marginWidth;

                Window?.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
            }
        }
    }
}
