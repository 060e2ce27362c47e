/*
 * Converts between density-independent units and pixels, and between bitmaps and their sources:
 * content URIs, Base64 text and byte arrays. A byte array can be decoded as it is, scaled to a
 * given size or by a factor, or downsampled to the screen size through BitmapHelper. Bitmaps are
 * encoded back to JPEG bytes. Some methods return null on failure, while others let exceptions
 * reach the caller.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Util;
using Library.SelveTor.Portable.Utils;
using SelveTor.Droid.HelperGeneral;
using System;
using System.IO;
using static Android.Media.ExifInterface;

namespace SelveTor.Droid.HelperUI
{
    static class ConvertionHelper
    {
        /// <summary>
        /// Divides by the display density and truncates, so at density 2.0, 45 pixels gives 22.
        /// </summary>
        public static int PixelsToDensity(Context context, float pixels)
        {
            var scale = context.Resources.DisplayMetrics.Density;
            return (int)(pixels / scale);
        }

        /// <summary>
        /// Multiplies by the density and truncates toward zero, so at density 2.75, 10 gives 27.
        /// </summary>
        public static int DensityToPixels(Context context, float density)
        {
            var scale = context.Resources.DisplayMetrics.Density;
            return (int)(density * scale);
        }

        /// <summary>
        /// Android P and later decode through ImageDecoder, and older versions use the MediaStore
        /// call.
        /// </summary>
        public static Bitmap ConvertUriToBitmap(Context context, Android.Net.Uri uri)
        {
            //On deprecated versions.
            if (VersionHelper.CheckSystemVersion(BuildVersionCodes.P))
                return ImageDecoder.DecodeBitmap(ImageDecoder.CreateSource(context.ContentResolver, uri));

            return MediaStore.Images.Media.GetBitmap(context.ContentResolver, uri);
        }

        /// <summary>
        /// Any exception, such as one from invalid Base64, returns null, and bytes that are not an
        /// image also give null from the decoder.
        /// </summary>
        public static Bitmap ConvertImageBase64ToBitmap(string svg)
        {
            try
            {
                byte[] decodedString;
                decodedString = Base64.Decode(svg, Base64Flags.Default);
                return BitmapFactory.DecodeByteArray(decodedString, 0, decodedString.Length);
            }
            catch (Exception)
            { return null; }
        }

        /// <summary>
        /// Decodes at full size and then scales to exactly width by height, without keeping the
        /// aspect ratio. A scaling error is tracked and printed and gives null, and undecodable
        /// input also gives null.
        /// </summary>
        public static Bitmap ConvertByteArrayToBitmap(byte[] byteArray, int width, int height)
        {
            Bitmap bitmap = BitmapFactory.DecodeByteArray(byteArray, 0, byteArray.Length);
            if (bitmap != null)
            {
                Bitmap scaled = null;
                try
                {
                    scaled = Bitmap.CreateScaledBitmap(bitmap, width, height, true);
                }
                catch (Exception ex)
                {
                    SentryAnalyticsHelper.TrackException(typeof(ConvertionHelper), ex, nameof(ConvertByteArrayToBitmap));
                    Console.WriteLine(ex);
                }
                return scaled;
            }

            return null;
        }

        public static Bitmap ConvertByteArrayToBitmapUnscaled(byte[] byteArray)
        {
            Bitmap bitmap = BitmapFactory.DecodeByteArray(byteArray, 0, byteArray.Length);
            return bitmap;
        }
        
        /// <summary>
        /// Decodes the array once to learn its size, and a second time inside
        /// ConvertByteArrayToBitmap to scale it. A factor of 2 turns a 1200x800 image into 600x400,
        /// and the default of 1 keeps the original size.
        /// </summary>
        public static Bitmap ConvertByteArrayToBitmapScaledByFactor(this byte[] byteArray, float imageSizeScaleFactor = 1f)
        {
            Bitmap bitmap = ConvertByteArrayToBitmapUnscaled(byteArray);
            if (bitmap != null)
                bitmap = ConvertByteArrayToBitmap(byteArray, (int)(bitmap.Width / imageSizeScaleFactor), (int)(bitmap.Height / imageSizeScaleFactor));
            return bitmap;
        }
      
        /// <summary>
        /// Uses the screen's pixel width and height as the requested size, so a large image is
        /// downsampled by a power of two while staying at least screen-sized.
        /// </summary>
        public static Bitmap ConvertByteArrayToBitmapAtDeviceDimentions(Context context, byte[] byteArray)
        {
            DisplayMetrics dm = context.Resources.DisplayMetrics;
            Bitmap bitmap = BitmapHelper.DecodeSampledBitmap(byteArray, dm.WidthPixels, dm.HeightPixels);
            return bitmap;
        }

        /// <summary>
        /// JPEG at quality 100 keeps no alpha channel, and a null bitmap gives null.
        /// </summary>
        public static byte[] ConvertBitmapToByteArray(this Bitmap bitmap)
        {
            byte[] byteArray;
            if (bitmap != null)
            {
                using var stream = new MemoryStream();
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                byteArray = stream.ToArray();
            }
            else
                return null;

            return byteArray;
        }

        /// <summary>
        /// Reads the whole stream into memory, and a null URI gives null.
        /// </summary>
        public static byte[] ConvertUriToByteArray(Context context, Android.Net.Uri uri)
        {
            if (uri != null)
            {
                using var inputStream = context.ContentResolver.OpenInputStream(uri);
                using var memStream = new MemoryStream();
                inputStream.CopyTo(memStream);
                return memStream.ToArray();
            }

            return null;
        }

        /// <summary>
        /// This method has no try block, so invalid Base64 throws to the caller.
        /// </summary>
        public static Bitmap ConvertImageBase64ToImage(string base64String)
        {
            byte[] imageBytes = Base64.Decode(base64String, Base64Flags.Default);
            return BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
        }
    }
}
