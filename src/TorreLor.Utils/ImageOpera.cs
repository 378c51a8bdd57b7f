using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace TorreLor.Utils
{
    /// <summary>Thumbnails of images.</summary>
    public static class ImageOpera
    {
        /// <summary>Largest image that may be sent, in megabytes.</summary>
        public static int maxImageSize { get { return 5; } }

        /// <summary>Name prefix of a thumbnail beside its image.</summary>
        public static string thumbFlag { get { return "thumb_"; } }

        /// <summary>Writes the image at path scaled to width x height into filepath.</summary>
        public static void MakeThumbnail(string path, string filepath, int width, int height)
        {
            using (var fs = File.OpenRead(path))
            using (Image src = Image.FromStream(fs))
            {
                Save(src, filepath, width, height);
            }
        }

        /// <summary>Writes the image scaled so its longer side is at most maxSide (never enlarged); false on failure.</summary>
        public static bool MakeThumbnailByMultiple(string path, string filepath, long maxSide)
        {
            try
            {
                using (var fs = File.OpenRead(path))
                using (Image src = Image.FromStream(fs))
                {
                    double scale = Math.Min(1.0, (double)maxSide / Math.Max(src.Width, src.Height));
                    Save(src, filepath, Math.Max(1, (int)(src.Width * scale)), Math.Max(1, (int)(src.Height * scale)));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void Save(Image src, string filepath, int width, int height)
        {
            using (Bitmap bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.Clear(Color.White);
                    g.DrawImage(src, 0, 0, width, height);
                }
                // Read and written through streams: under Mono the drawing library takes a path's backslashes literally.
                using (var fs = File.Create(filepath))
                    bmp.Save(fs, src.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.MemoryBmp) ? System.Drawing.Imaging.ImageFormat.Png : src.RawFormat);
            }
        }
    }
}
