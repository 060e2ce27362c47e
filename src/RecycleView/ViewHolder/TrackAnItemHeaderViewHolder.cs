/*
 * Builds the header row of the tracking list: fixed labels, a tracking number field checked for
 * emptiness, a track button, and a camera icon that calls back to the screen. The constructor
 * wraps the same edit text twice, once as OutlineEditField and once as MaterialTextInput
 * registered with inputValidator, so both paths act on one view. Creating another header
 * overwrites the two static title fields, so they point at the header built last. FreeMemoryLeaks
 * removes the camera handler and runs the validator's own cleanup.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// Top row of the tracked items list: the tracking number field with its camera icon, the
    /// track button and the "recently tracked" title. The two titles are static because the
    /// screen changes them for the delete page without a reference to the holder.
    /// </summary>
    public class TrackAnItemHeaderViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Static, so shared by all instances and kept alive after the holder goes; each new header
        /// replaces both.
        /// </summary>
        public static TextviewPrimary text_view_recently_tracked;
        public static TextviewPrimary text_view_track_item_title;

        public OutlineEditField TrackingNumberInput { get; }
        public MaterialTextInput materialTextInput { get; }
        public InputValidator inputValidator { get; }
        /// <summary>
        /// The layout that wraps the tracking number input and on which validation errors are
        /// shown.
        /// </summary>
        public TextInputLayout text_input_layout_email { get; }
        public ButtonSingleClick button_your_track_delivery { get; }
        public LinearLayout ll_swipe_info_wrapper { get; }
        public LinearLayout ll_text_input { get; }
        public TextviewPrimary text_view_enter_your_tracking_code { get; }
        public TextviewPrimary text_view_recently_tracked_swipe { get; }
        private readonly ImageView iv_camera;
        /// <summary>
        /// Stored so the named CameraClick method can be subscribed and later removed, which a
        /// lambda capturing this could not easily be.
        /// </summary>
        private readonly Action onCameraClick;

        public TrackAnItemHeaderViewHolder(View itemView, Activity activity, Action onCameraClick) : base(itemView)
        {
            this.onCameraClick = onCameraClick;
            text_view_track_item_title = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_track_item_title);
            text_view_recently_tracked = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_recently_tracked);
            text_view_enter_your_tracking_code = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_enter_your_tracking_code);
            text_view_recently_tracked_swipe = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_recently_tracked_swipe);
            ll_swipe_info_wrapper = itemView.FindViewById<LinearLayout>(Resource.Id.ll_swipe_info_wrapper);
            ll_text_input = itemView.FindViewById<LinearLayout>(Resource.Id.ll_text_input);
            text_input_layout_email = itemView.FindViewById<TextInputLayout>(Resource.Id.text_input_layout_email);
            button_your_track_delivery = itemView.FindViewById<ButtonSingleClick>(Resource.Id.button_track);
            iv_camera = itemView.FindViewById<ImageView>(Resource.Id.iv_camera);

            var input = itemView.FindViewById<OutlineEditTextPrimary>(Resource.Id.et_tracking_number);
            // This validator is given no message. The one registered with inputValidator below
            // carries the message the user sees.
            TrackingNumberInput = new OutlineEditField(input, new StringNotEmptyValidator());
            materialTextInput = new MaterialTextInput(text_input_layout_email, input);
            inputValidator = new InputValidator();
            // The only input registered, so validating the header checks just that the tracking
            // number is not empty.
            inputValidator.AddInput(materialTextInput, new StringNotEmptyValidator(StringResource.please_enter_a_tracking_code));

            text_view_track_item_title.Text = StringResource.track_an_item;
            text_view_enter_your_tracking_code.Text = StringResource.enter_your_tracking_number;
            text_view_recently_tracked.Text = StringResource.recently_tracked;
            text_view_recently_tracked_swipe.Text = StringResource.swipe_left_to_open_or_delete;
            input.Hint = StringResource.tracking_number;
            button_your_track_delivery.Text = StringResource.track;
            iv_camera.ContentDescription = StringResource.scan_barcode;
            // A method group, not a lambda, so FreeMemoryLeaks can remove the same delegate it
            // added.
            iv_camera.Click += CameraClick;
        }

        private void CameraClick(object sender, EventArgs e) => onCameraClick?.Invoke();

        /// <summary>Marks the field as wrong, for example after a barcode that is not a tracking number.</summary>
        public void SetTextInputErrorMode()
        {
            // Shows the unrecognised-code message whatever the field currently holds.
            ViewHelper.SetInvalidShowError(text_input_layout_email, materialTextInput, StringResource.we_dont_seem_to_recognize_this_tracking_code_);
        }

        public void FreeMemoryLeaks()
        {
            iv_camera.Click -= CameraClick;
            // Also releases the hooks the validator keeps on its registered inputs.
            inputValidator.FreeMemoryLeaks();
        }
    }
}
