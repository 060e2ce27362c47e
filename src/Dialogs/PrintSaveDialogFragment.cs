/*
 * Builds a proof-of-delivery page from the activity-scoped TrackItemResultViewModel's
 * DownloadInfo, shows a loading dialog while it lays out, then draws the root layout into a bitmap
 * and passes it with DownloadInfo to OnShareCallback. Which of two listeners triggers that capture
 * depends on the image kind. For SVG text the image is loaded into a WebView, and the
 * layout-change listener waits for a non-zero size, pauses 500 ms, copies the WebView's drawing
 * into the ImageView, then shares. For byte or Bitmap images the global-layout listener shares
 * right after the first full layout. isWebview is set in OnCreateView and read later to choose
 * between the two.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Google.Android.Material.BottomSheet;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyTrackAnItem;
using Library.SelveTor.Shared.Tealium;
using AndroidX.ConstraintLayout.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Platforms;
using System;
using System.Threading.Tasks;


namespace SelveTor.Droid.Dialogs
{
    public class PrintSaveDialogFragment : AndroidX.Fragment.App.Fragment, Android.Views.View.IOnLayoutChangeListener, Android.Views.ViewTreeObserver.IOnGlobalLayoutListener
    {
       
        /// <summary>
        /// Receives the bitmap drawn from cl_root together with DownloadInfo; it is invoked with
        /// ?.Invoke, so if it is still unset when the capture runs, that capture is dropped.
        /// </summary>
        public Action<Bitmap, DownloadInfo> OnShareCallback;

        LoadingDialog loadingDialog;
        TrackItemResultViewModel viewModel;

        Android.Widget.ImageView ImageView;
        private bool isWebview;
        ConstraintLayout cl_root;
        WebView webview;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The provider is keyed to the activity, so this is the same instance other fragments
            // of that activity use; DownloadInfo must be filled before OnCreateView, which reads
            // it without null checks.
            viewModel = new AndroidX.Lifecycle.ViewModelProvider(RequireActivity()).Get(Java.Lang.Class.FromType(typeof(TrackItemResultViewModel))) as TrackItemResultViewModel;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            // Must run before any WebView is created, inflation included, or the later bitmap
            // capture of the SVG page may draw only the visible part.
            WebView.EnableSlowWholeDocumentDraw();
           // A null root means the XML root's layout parameters are not resolved against any
           // parent here.
           var view = inflater.Inflate(Resource.Layout.print_save_dialog, null, false);

            loadingDialog = new LoadingDialog(Activity);
            // Shown for the whole layout-and-capture phase; ShareView is where it gets hidden.
            loadingDialog.Show();

            cl_root = view.FindViewById<ConstraintLayout>(Resource.Id.cl_root);
            // Gives the root an explicit white fill, which is then part of the bitmap drawn from
            // cl_root.
            cl_root?.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

            view.FindViewById<Android.Widget.ImageView>(Resource.Id.imageviewLabelLogo).SetImageResource(Resource.Drawable.rm_icon);
            FontHelper.SetStyle(Activity, view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.textview_proof_of_dispatch), StringResource.proof_of_delivery, FontSizeType.Size20, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
             FontHelper.SetStyle(Activity, view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.textview_tracking), StringResource.tracking_number, FontSizeType.Size18, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D); FontHelper.SetStyle(Activity, view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.textview_tracking_id), viewModel.DownloadInfo.MailPieceId, FontSizeType.Size18, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

            // The red heading names the image kind: the signature label when IsSignature is true,
            // otherwise the safe-place image label.
            FontHelper.SetStyle(Activity, view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.textview_date), viewModel.DownloadInfo.IsSignature ? StringResource.signature : StringResource.safeplace_image, FontSizeType.Size16, FontFaceType.Bold, ColorHelper.RedHexD40918);
            ImageView = view.FindViewById<Android.Widget.ImageView>(Resource.Id.imageView);
            // Image sources are tried in order: SVG text, then raw bytes, then a ready Bitmap; if
            // none applies, the ImageView keeps whatever the layout gives it.
            if (SvgHelper.IsSvgXml(viewModel.DownloadInfo.ImageSvg))
            {
                isWebview = true;
                webview = view.FindViewById<WebView>(Resource.Id.webview);

                if (webview != null)
                {
                    // Scale 1 together with overview mode and a wide viewport makes the WebView
                    // zoom out so the whole SVG fits its width.
                    webview.SetInitialScale(1);
                    webview.Settings.LoadWithOverviewMode = true;
                    webview.Settings.UseWideViewPort = true;

                    // OnLayoutChange is the only trigger for the SVG path's capture, so the
                    // listener has to be attached before the content loads.
                    webview.AddOnLayoutChangeListener(this);
                    webview.LoadDataWithBaseURL(null, viewModel.DownloadInfo.ImageSvg, "image/svg+xml", "UTF-8", null);
                }
            }
            else if (viewModel.DownloadInfo.ImageByte != null)
            {
                // BitmapFactory returns null for bytes it cannot decode, and SetImageBitmap(null)
                // then leaves the ImageView empty.
                Bitmap bmp = Android.Graphics.BitmapFactory.DecodeByteArray(viewModel.DownloadInfo.ImageByte, 0, viewModel.DownloadInfo.ImageByte.Length);
                ImageView?.SetImageBitmap(bmp);
            }
            else if (viewModel.DownloadInfo.ImageBitmap != null)
            {
                ImageView?.SetImageBitmap(viewModel.DownloadInfo.ImageBitmap);
            }

            var textview_delevired_on = view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.textview_delivered_on);
            FontHelper.SetStyle(Activity, textview_delevired_on, StringResource.your_item_was_delivered_on, FontSizeType.Size16, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);


            var textview_delivered_on_time = view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.textview_delivered_on_time);
            FontHelper.SetStyle(Activity, textview_delivered_on_time, viewModel.DownloadInfo.SignatureDateTime.FormatDateAndTime(), FontSizeType.Size16, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);


            // For a safe-place image the delivered-on rows are hidden, although they were styled
            // above.
            if (!viewModel.DownloadInfo.IsSignature)
            {
                textview_delevired_on.Visibility = ViewStates.Gone;
                textview_delivered_on_time.Visibility = ViewStates.Gone;
            }

            var textview_signed_for_by = view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.textview_signed_for_by);
            FontHelper.SetStyle(Activity, textview_signed_for_by, StringResource.signed_for_by, FontSizeType.Size16, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);

            var textview_delivered_by_name = view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.textview_delivered_by_name);
            textview_delivered_by_name.Text = viewModel.DownloadInfo.RecipientName;
            FontHelper.SetStyle(Activity, textview_delivered_by_name, viewModel.DownloadInfo.RecipientName, FontSizeType.Size16, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

            if (!viewModel.DownloadInfo.IsSignature)
            {
                textview_signed_for_by.Visibility = ViewStates.Gone;
                textview_delivered_by_name.Visibility = ViewStates.Gone;
            }

            FontHelper.SetStyle(Activity, view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.textview_service_used), StringResource.service_used, FontSizeType.Size16, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(Activity, view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.textview_product_type), viewModel.DownloadInfo.ProductName.ReplaceUnicodeTrademarks(), FontSizeType.Size16, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            // The print time is the current local time, turned into a string in the current
            // culture and then passed through the string formatter.
            FontHelper.SetStyle(Activity, view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.textview_nz_post), DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture).FormatDateAndTime(), FontSizeType.Size16, FontFaceType.Bold, ColorHelper.RedHexD40918);
            // OnGlobalLayout fires after the whole tree under cl_root has been laid out.
            cl_root?.ViewTreeObserver?.AddOnGlobalLayoutListener(this);

            return view;
        }

        /// <summary>
        /// Both listeners call this with cl_root, so the shared bitmap is always the full page and
        /// never just the image.
        /// </summary>
        private void ShareView(View view)
        {
            loadingDialog?.Hide();


            OnShareCallback?.Invoke(view.CreateBitmapFromView(), viewModel.DownloadInfo);

        }

        /// <summary>
        /// The listener is removed before the await, so layout passes during the delay cannot start
        /// a second capture; as an async void handler, any exception after the await does not reach
        /// a caller.
        /// </summary>
        async void View.IOnLayoutChangeListener.OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
        {
            if (v.Width != 0 && v.Height != 0)
            {
                webview?.RemoveOnLayoutChangeListener(this);
                await Task.Delay(500);
                // Copies the rendered WebView into the ImageView first, so the following capture
                // of cl_root carries the SVG as a plain image.
                ImageView?.SetImageBitmap(v.CreateBitmapFromView());
                ShareView(cl_root);
            }
        }

        void ViewTreeObserver.IOnGlobalLayoutListener.OnGlobalLayout()
        {
            // Unregistered on the first call, so the method runs once; on the SVG path it does
            // nothing more and leaves the capture to OnLayoutChange.
            cl_root?.ViewTreeObserver?.RemoveOnGlobalLayoutListener(this);


            if (!isWebview)
            {
                ShareView(cl_root);
            }
        }

    }
}
