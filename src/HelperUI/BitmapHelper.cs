/*
 * Creates, rotates and downsamples bitmaps. A view can be snapshotted into a bitmap, and a photo
 * read from a URI can be turned upright using its EXIF orientation tag. A byte array can be
 * decoded at a reduced size: only its dimensions are read first, a power-of-two sample size is
 * chosen, and then it is decoded again. Rotation errors are reported to analytics and the input
 * bitmap is returned unchanged.
 */
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Views;
using Java.IO;
using Library.SelveTor.Portable.Utils;
using SelveTor.Droid.HelperGeneral;
using System;
using System.IO;
using static Android.Media.ExifInterface;
using Exception = System.Exception;
using Orientation = Android.Media.Orientation;
using Stream = System.IO.Stream;

namespace SelveTor.Droid.HelperUI
{
    public static class BitmapHelper
    {
        /// <summary>
        /// Extension method that returns null for a null view. The bitmap takes the view's current
        /// width and height, so the view must already be laid out; it uses 32-bit ARGB pixels.
        /// </summary>
        public static Bitmap CreateBitmapFromView(this View view)
        {
            if (view == null)
                return null;

            Bitmap returnedBitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888);
            if (returnedBitmap != null)
            {
                Canvas canvas = new Canvas(returnedBitmap);
                view.Draw(canvas);
            }
            return returnedBitmap;
        }

        /// <summary>
        /// Returns a new bitmap turned by angle degrees, and a 90 or 270 degree turn swaps width
        /// and height. The matrix is disposed here, but the source bitmap is left as it is.
        /// </summary>
        public static Bitmap RotateBitmapByMatrix(Bitmap bitmap, float angle)
        {
            Matrix matrix = new Matrix();
            matrix.PreRotate(angle);
            Bitmap bitmap1 = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
            matrix.Dispose();
            return bitmap1;
        }

        public static Bitmap FixRotationBitmap(Context context, Bitmap bitmap, Android.Net.Uri uri)
        {
            try
            {
                ExifInterface exifInterface;
                // From Android N the EXIF data is read from the content stream, which is closed
                // after the ExifInterface is built; earlier versions read it from the URI's path.
                if (VersionHelper.CheckSystemVersion(BuildVersionCodes.N)) //https://developer.android.com/reference/android/os/Build.VERSION_CODES#N
                {
                    using Stream inputStream = context.ContentResolver.OpenInputStream(uri);
                    exifInterface = new ExifInterface(inputStream);
                }
                else
                    exifInterface = new ExifInterface(uri.Path);

                // A missing tag gives 0, which falls to the default case, as do the mirrored
                // orientations, so the bitmap is returned unrotated.
                var orientation = (Orientation)exifInterface.GetAttributeInt(ExifInterface.TagOrientation, 0);
                switch (orientation)
                {
                    case Orientation.Rotate180:
                        bitmap = RotateBitmapByMatrix(bitmap, 180);
                        break;
                    case Orientation.Rotate90:
                        bitmap = RotateBitmapByMatrix(bitmap, 90);
                        break;
                    case Orientation.Rotate270:
                        bitmap = RotateBitmapByMatrix(bitmap, 270);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(typeof(BitmapHelper), ex, nameof(FixRotationBitmap));
            }

            return bitmap;
        }

        /// <summary>
        /// Decodes twice. The first pass only fills the options with the image size, and the second
        /// decodes pixels at the chosen sample size.
        /// </summary>
        public static Bitmap DecodeSampledBitmap(byte[] data, int reqWidth, int reqHeight)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            var options = new BitmapFactory.Options
            {
                InJustDecodeBounds = true
            };

            BitmapFactory.DecodeByteArray(data, 0, data.Length, options);
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
            options.InJustDecodeBounds = false;
            return BitmapFactory.DecodeByteArray(data, 0, data.Length, options);
        }

        /// <summary>
        /// Doubles the sample size while both half dimensions divided by it still exceed the
        /// request, so the decoded image stays at least the requested size. Example: a 4000x3000
        /// image with a 500x500 request gives halves of 2000 and 1500. The factors 2 and 4 pass,
        /// and 8 fails because 1500/8 is 187, so 4 is used, giving about 1000x750. An image no
        /// larger than the request keeps 1.
        /// </summary>
        private static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;

            // Below KitKat the purgeable and input-shareable flags are set on the same options
            // object, so they take effect in the second decode of DecodeSampledBitmap.
            if (!VersionHelper.CheckSystemVersion(BuildVersionCodes.Kitkat))
            {
                options.InPurgeable = true;
                options.InInputShareable = true;
            }

            if (height > reqHeight || width > reqWidth)
            {
                var halfHeight = height / 2;
                var halfWidth = width / 2;
                while ((halfHeight / inSampleSize) > reqHeight
                        && (halfWidth / inSampleSize) > reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return inSampleSize;
        }
    }
}
