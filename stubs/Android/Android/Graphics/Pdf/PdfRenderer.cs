// Stand-in for android.graphics.pdf: page count and page sizes read from the PDF file (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.OS;

namespace Android.Graphics.Pdf
{
    public enum PdfRenderMode
    {
        ForDisplay = 1,
        ForPrint = 2,
    }

    public sealed class PdfRenderer : Java.Lang.Object
    {
        private readonly List<(int Width, int Height)> pages = new();
        private Page open;

        /// <summary>Reads the pages' MediaBox sizes (in points, as Android reports them); a file with no page is refused.</summary>
        public PdfRenderer(ParcelFileDescriptor input)
        {
            string text = Encoding.Latin1.GetString(File.ReadAllBytes(input.Path));
            // Every page gets the first MediaBox in the file, where Android sizes each page from
            // its own.
            var box = Regex.Match(text, @"/MediaBox\s*\[\s*([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s*\]");
            int w = 612, h = 792;
            if (box.Success)
            {
                double[] v = Enumerable.Range(1, 4).Select(i => double.Parse(box.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
                w = (int)Math.Round(v[2] - v[0]);
                h = (int)Math.Round(v[3] - v[1]);
            }
            int count = Regex.Matches(text, @"/Type\s*/Page(?![a-zA-Z])").Count;
            if (!text.StartsWith("%PDF", StringComparison.Ordinal) || count == 0)
            {
                throw new Java.IO.IOException("file not in PDF format or corrupted");
            }
            for (int i = 0; i < count; i++)
            {
                pages.Add((w, h));
            }
        }

        public int PageCount => pages.Count;

        /// <summary>
        /// An index outside the pages throws .NET's ArgumentOutOfRangeException, not Android's
        /// IllegalArgumentException.
        /// </summary>
        public Page OpenPage(int index)
        {
            if (open != null)
            {
                throw new Java.Lang.IllegalStateException("Current page not closed");
            }
            open = new Page(this, index, pages[index].Width, pages[index].Height);
            return open;
        }

        public void Close() => open = null;

        public sealed class Page : Java.Lang.Object
        {
            private readonly PdfRenderer renderer;

            internal Page(PdfRenderer renderer, int index, int width, int height)
            {
                this.renderer = renderer;
                Index = index;
                Width = width;
                Height = height;
            }

            public int Index { get; }

            public int Width { get; }

            public int Height { get; }

            /// <summary>
            /// Draws nothing, leaving the bitmap unchanged; Android renders the page into it.
            /// </summary>
            public void Render(Bitmap destination, Rect destClip, Matrix transform, PdfRenderMode renderMode) { }

            public void Close()
            {
                if (renderer.open == this)
                {
                    renderer.open = null;
                }
            }
        }
    }
}
