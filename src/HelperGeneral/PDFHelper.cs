/*
 * Saves PDF bytes under the app's external cache directory, then either draws the pages as images
 * into a zoomable container or passes the file to an outside PDF viewer through a chooser. Saving
 * must succeed first, and both paths find the file again by fileName in that same directory.
 * Failures are reported to the user with OK dialogs, and rendering errors are also sent to Sentry.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.OS;
using Android.Widget;
using AndroidX.Core.Content;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using IOPath = System.IO.Path;
using AndroidPath = System.IO.File;
using Environment = System.Environment;
using ParcelFileMode = Android.OS.ParcelFileMode;
using Uri = Android.Net.Uri;

namespace SelveTor.Droid.HelperGeneral
{
    class PDFHelper
    {
        /// <summary>
        /// Default file names; callers pass one of these or a name built by PDFFilenameFromString
        /// as fileName.
        /// </summary>
        public const string
            CertificateOfPostingFileName =
                "SelveTor Certificate of Posting.pdf";

        public const string ShippingLabelFileName = "ShippingLabel.pdf";


        public static void ShowPdf(Context context, byte[] pdfLabelBinary, string fileName,
            ZoomLinearLayout zoomContainer = null, bool isFromProofOfPostage = false)
        {
            // A failed save has already shown its own dialog, so this method just stops.
            var saveSuccessful = SavePDFOnDevice(context, pdfLabelBinary, fileName);
            if (!saveSuccessful)
            {
                return;
            }

            if (isFromProofOfPostage)
            {
                // The path is rebuilt from the same cache directory and file name, so the renderer
                // reads the file just written.
                var filePath = IOPath.Combine(StorageHelper.GetExternalCacheDirectory(context).AbsolutePath, fileName);
                RenderPdfToContainer(context, filePath, zoomContainer);
                return;
            }



            var intent = new Intent(Intent.ActionView);           
            // The viewer app gets read access to the content URI only through this grant flag.
            intent.SetFlags(ActivityFlags.GrantReadUriPermission);
            var uri = GenerateFileUri(context, fileName);
            intent.SetDataAndType(uri, "application/pdf");

            // A null result means no installed app handles application/pdf, so the user sees the
            // unsupported-PDF message instead of the chooser.
            if (intent.ResolveActivity(context.PackageManager) != null)
            {
                try
                {
                    context.StartActivity(Intent.CreateChooser(intent, StringResource.open_pdf_file));
                }
                catch (Exception)
                {
                    TooltipDialog.ShowOkDialog(context as Activity, StringResource.error,
                        StringResource
                            .cannot_open_or_share_created_);
                }
            }
            else
            {
                // No Intent available to handle action
                TooltipDialog.ShowOkDialog(context as Activity, null,
                    StringResource.your_phone_might_not_support_pdf_);
                
            }
        }


        /// <summary>
        /// Places the given base name into the localized certificate-of-posting name template.
        /// </summary>
        public static string PDFFilenameFromString(string fileBaseName)
        {
            return string.Format(StringResource.selvetor_certificate_of_posting_, fileBaseName);
        }

        /// <summary>
        /// Any existing file with the same name is deleted before the new bytes are written. Any
        /// exception shows a dialog and returns false.
        /// </summary>
        public static bool SavePDFOnDevice(Context context, byte[] buffer, string fileName)
        {
            try
            {
                var path = StorageHelper.GetExternalCacheDirectory(context);


                string filePath = IOPath.Combine(path.AbsolutePath, fileName);
                if (AndroidPath.Exists(filePath))
                {
                    AndroidPath.Delete(filePath);
                }

                AndroidPath.WriteAllBytes(filePath, buffer);

                path.Dispose();
                return true;
            }
            catch (Exception)
            {
                TooltipDialog.ShowOkDialog(context as Activity, null, StringResource.unable_to_save_pdf_file);
            }

            return false;
        }

        /*Method to render PDF pages into the container*/

        private static void RenderPdfToContainer(Context context, string filePath, ZoomLinearLayout zoomContainer)
        {
            try
            {
                // Each page becomes an ARGB_8888 bitmap at its own size, about 4 bytes per pixel.
                // A 595×842 page therefore takes about 2 MB, and every page stays in memory inside
                // the container.
                var pdfRenderer =
                    new PdfRenderer(ParcelFileDescriptor.Open(
                        new Java.IO.File(filePath),
                        ParcelFileMode.ReadOnly));

                // Existing views are removed so that showing another PDF replaces the old pages
                // instead of adding to them.
                zoomContainer.RemoveAllViews();
                for (int i = 0; i < pdfRenderer.PageCount; i++)
                {
                    // PdfRenderer allows only one open page at a time, so each page is closed
                    // before the next one is opened.
                    var page = pdfRenderer.OpenPage(i);
                    var bitmap = Bitmap.CreateBitmap(page.Width, page.Height, Bitmap.Config.Argb8888);
                    page.Render(bitmap, null, null, PdfRenderMode.ForDisplay);

                    var imageView = new ImageView(context);
                    imageView.SetImageBitmap(bitmap);
                    imageView.SetScaleType(ImageView.ScaleType.FitCenter);
                    imageView.SetAdjustViewBounds(true);
                    // SetImageView is called for every page, so its last call receives the final
                    // page's view.
                    zoomContainer.SetImageView(imageView);
                    zoomContainer.AddView(imageView);
                    page.Close();
                }

                pdfRenderer.Close();
            }
            catch (Exception e)
            {
                SentryAnalyticsHelper.TrackException(typeof(PDFHelper), e, "RenderPdfToContainer");
                TooltipDialog.ShowOkDialog(context as Activity, null, "Unable to render PDF.");
            }
        }


        /// <summary>
        /// Builds the URI handed to the viewer. It returns null when there is no cache directory.
        /// </summary>
        private static Uri GenerateFileUri(Context context,string fileName)
        {
            Uri generatedFileUri = null;
            var directory = StorageHelper.GetExternalCacheDirectory(context);
            if (directory != null)
            {
                var file = new Java.IO.File(directory, fileName);
                if (VersionHelper.CheckSystemVersion(BuildVersionCodes.N))
                {
                    generatedFileUri = FileProvider.GetUriForFile(context,
                        context.ApplicationContext.PackageName + ".provider",
                        file);
                }
                else
                {
                    generatedFileUri = Uri.FromFile(file);
                }
            }
            return generatedFileUri;
        }
    }
}
