/*
 * Shows the back camera's preview on a SurfaceView. CameraSource passes the frames to a
 * TextRecognizer, and this activity is the recognizer's processor. ReceiveDetections joins the
 * recognised text, asks OCRHelper for a reference number, and the first hit sets the result and
 * closes the screen. The camera is started in one of two places. SurfaceCreated starts it if
 * permission is already granted; OnRequestPermissionsResult starts it once the user grants
 * permission. SurfaceDestroyed stops the camera and OnDestroy releases both the camera and the
 * recognizer.
 */
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Vision;
using Android.Gms.Vision.Texts;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// Reads a tracking number printed on a receipt or label with the camera's text recognition
    /// and hands the first one found back as ResultReferenceNumber (Result.Ok). Leaving without
    /// one gives Result.Canceled.
    /// </summary>
    [Activity]
    public class OCRActivity : BaseActivity, ISurfaceHolderCallback, Detector.IProcessor
    {
        public const string ResultReferenceNumber = "ResultReferenceNumber";
        /// <summary>
        /// Matches the permission answer in OnRequestPermissionsResult to this screen's own
        /// request.
        /// </summary>
        private const int RequestCodeCameraPermission = 201;

        private SurfaceView surfaceView;
        private TextRecognizer textRecognizer;
        private CameraSource cameraSource;
        /// <summary>
        /// Detections keep arriving until the screen closes on the UI thread. This flag makes sure
        /// only the first number found is handed back.
        /// </summary>
        private bool received;

        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_ocr);
            new CustomToolbar(this, StringResource.read_tracking_number, null, null, false, OnBackClicked);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_info), StringResource.hold_the_camera_about_, FontSizeType.Medium, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);

            textRecognizer = new TextRecognizer.Builder(ApplicationContext).Build();
            // If the recognizer can't run, the dialog shows and OnCreate stops before cameraSource
            // and surfaceView are set up. That is why OnDestroy uses null-conditional calls.
            if (!textRecognizer.IsOperational)
            {
                TooltipDialog.ShowOkDialog(this, null, StringResource.camera_hardware_is_missing, OnBackClicked);
                return;
            }
            textRecognizer.SetProcessor(this);
            cameraSource = new CameraSource.Builder(ApplicationContext, textRecognizer)
                .SetFacing(CameraFacing.Back)
                .SetAutoFocusEnabled(true)
                .Build();
            surfaceView = FindViewById<SurfaceView>(Resource.Id.surface_view_camera);
            // Registering the callback lets SurfaceCreated start the camera once the surface
            // exists.
            surfaceView.Holder.AddCallback(this);

            // Without camera permission, the request goes out here and its answer arrives in
            // OnRequestPermissionsResult.
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, new[] { Manifest.Permission.Camera }, RequestCodeCameraPermission);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Answers to other requests are passed to the base only.
            if (requestCode != RequestCodeCameraPermission)
            {
                return;
            }
            // An empty grantResults array counts as a denial and shows the permission dialog.
            if (grantResults != null && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                cameraSource.Start(surfaceView.Holder);
            }
            else
            {
                TooltipDialog.ShowOkDialog(this, StringResource.permissions_denied, StringResource.please_enable_camera_permission, OnBackClicked);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Both objects may never have been built if the recognizer was not operational, hence
            // the null-conditional calls.
            cameraSource?.Release();
            textRecognizer?.Release();
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            // If the surface appears before permission is granted, starting the camera is left to
            // the permission answer.
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) == Permission.Granted)
            {
                cameraSource.Start(holder);
            }
        }

        public void SurfaceChanged(ISurfaceHolder holder, [GeneratedEnum] Android.Graphics.Format format, int width, int height)
        {
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            // Stops the camera when the preview surface goes away.
            cameraSource?.Stop();
        }

        /// <summary>
        /// Called for each frame read, maybe off the main thread: the lines of all text blocks go
        /// to OCRHelper, and the first tracking number found ends the screen.
        /// </summary>
        public void ReceiveDetections(Detector.Detections detections)
        {
            var items = detections.DetectedItems;
            // For example, blocks "Ref" and "AB123" become "Ref\nAB123". An item that isn't a
            // TextBlock gives null, which string.Join writes as empty.
            var text = string.Join("\n", Enumerable.Range(0, items.Size()).Select(i => (items.ValueAt(i) as TextBlock)?.Value));
            var referenceNumber = OCRHelper.GetReferenceNumber(text);
            // Each frame is still read by OCRHelper after a number has been found; only the result
            // is skipped.
            if (received || string.IsNullOrEmpty(referenceNumber))
            {
                return;
            }
            // The flag is set before posting to the UI thread, so frames that arrive before the
            // screen closes return early.
            received = true;
            RunOnUiThread(() =>
            {
                var result = new Intent();
                result.PutExtra(ResultReferenceNumber, referenceNumber);
                SetResult(Result.Ok, result);
                TransitionHelper.Finish(this);
            });
        }

        /// <summary>
        /// Part of Detector.IProcessor; this activity holds nothing to free here.
        /// </summary>
        public void Release()
        {
        }

        public override void OnBackClicked()
        {
            // Sets the Canceled result before the base back handling closes the screen.
            SetResult(Result.Canceled);
            base.OnBackClicked();
        }
    }
}
