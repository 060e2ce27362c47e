// Stand-in for the Android platform: android.graphics.Bitmap and BitmapFactory. A bitmap knows its size and,
// when decoded, its bytes; nothing is drawn into it.
using System;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        private Bitmap(int width, int height, Config config, byte[] bytes)
        {
            Width = width;
            Height = height;
            BitmapConfig = config;
            Bytes = bytes;
        }

        public int Width { get; }

        public int Height { get; }

        private Config BitmapConfig { get; }

        /// <summary>The encoded image it was decoded from, if any.</summary>
        internal byte[] Bytes { get; }

        public Config GetConfig() => BitmapConfig;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("width and height must be > 0");
            }
            return new Bitmap(width, height, config, null);
        }

        /// <summary>
        /// The region and the matrix are neither checked nor applied here, and the encoded bytes
        /// are kept only when the whole source is taken, while Android throws for a region outside
        /// the source and transforms the pixels.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
            => new(width, height, source.BitmapConfig, x == 0 && y == 0 && width == source.Width && height == source.Height ? source.Bytes : null);

        /// <summary>
        /// No size check is made here, while Android throws IllegalArgumentException for a width or
        /// height of zero or less.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new(dstWidth, dstHeight, src.BitmapConfig, null);

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // Format and quality are ignored, so the decoded bytes or a blank PNG are written even
            // when JPEG is asked for, while Android encodes the pixels in the requested format.
            var bytes = Bytes ?? BlankPng(Width, Height);
            stream.Write(bytes, 0, bytes.Length);
            return true;
        }

        /// <summary>
        /// This does nothing here, while Android frees the pixels.
        /// </summary>
        public void Recycle() { }

        internal static Bitmap Decode(byte[] data, int offset, int length)
        {
            if (data == null || length < 24)
            {
                return null;
            }
            var d = new ReadOnlySpan<byte>(data, offset, length);
            if (d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                return new Bitmap(BigEndian(d, 16), BigEndian(d, 20), Config.Argb8888, d.ToArray());
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                for (int i = 2; i + 9 < d.Length;)
                {
                    if (d[i] != 0xFF)
                    {
                        return null;
                    }
                    byte marker = d[i + 1];
                    int size = d[i + 2] << 8 | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        return new Bitmap(d[i + 7] << 8 | d[i + 8], d[i + 5] << 8 | d[i + 6], Config.Argb8888, d.ToArray());
                    }
                    i += 2 + size;
                }
            }
            return null;
        }

        private static int BigEndian(ReadOnlySpan<byte> d, int at) => d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3];

        private static byte[] BlankPng(int width, int height)
        {
            var raw = new byte[(width * 4 + 1) * height];
            var zipped = new MemoryStream();
            using (var z = new ZLibStream(zipped, CompressionLevel.Fastest, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            WriteBigEndian(ihdr, 0, width);
            WriteBigEndian(ihdr, 4, height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", zipped.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteBigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            WriteBigEndian(b, 0, data.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteBigEndian(b, 8 + data.Length, (int)~crc);
            s.Write(b);
        }

        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new();
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Jpeg = new();
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        /// <summary>With InJustDecodeBounds only the options' size is filled in and null returned.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var b = Bitmap.Decode(data, offset, length);
            if (opts != null)
            {
                opts.OutWidth = b?.Width ?? -1;
                opts.OutHeight = b?.Height ?? -1;
                if (opts.InJustDecodeBounds)
                {
                    return null;
                }
                if (b != null && opts.InSampleSize > 1)
                {
                    // The exact sample size divides the size here, while Android rounds it down to
                    // a power of two: 3 gives 100 from 300 pixels here, but 150 on Android.
                    return Bitmap.CreateScaledBitmap(b, b.Width / opts.InSampleSize, b.Height / opts.InSampleSize, true);
                }
            }
            return b;
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }

            public int InSampleSize { get; set; }

            public bool InPurgeable { get; set; }

            public bool InInputShareable { get; set; }

            public int OutWidth { get; set; }

            public int OutHeight { get; set; }
        }
    }
}

namespace Android.Graphics
{
    /// <summary>Decodes a picked image (a file or the app's own content URI) into a Bitmap.</summary>
    public static class ImageDecoder
    {
        public static Source CreateSource(Content.ContentResolver cr, Net.Uri uri) => new(cr, uri);

        public static Bitmap DecodeBitmap(Source src)
        {
            using var stream = src.Resolver.OpenInputStream(src.Uri);
            using var bytes = new System.IO.MemoryStream();
            stream.CopyTo(bytes);
            var data = bytes.ToArray();
            return BitmapFactory.DecodeByteArray(data, 0, data.Length) ?? throw new System.IO.IOException("Unable to decode " + src.Uri);
        }

        public sealed class Source : Java.Lang.Object
        {
            internal Source(Content.ContentResolver resolver, Net.Uri uri)
            {
                Resolver = resolver;
                Uri = uri;
            }

            internal Content.ContentResolver Resolver { get; }

            internal Net.Uri Uri { get; }
        }
    }
}
