// Plain stand-in of the host workbench: its picture loading helpers.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>
    /// Loads pictures from files without keeping the files open.
    /// </summary>
    public static class Tools
    {
        /// <summary>The picture in the file as a bitmap; null if it cannot be read.</summary>
        public static Image GetBitmapFromFile(string fileName)
        {
            try
            {
                return LoadBitmap(fileName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The picture in the file scaled into two bitmaps {small, large} of exactly the given
        /// sizes, keeping its aspect ratio and centred on a transparent ground. Throws if the file
        /// cannot be read.
        /// </summary>
        public static Bitmap[] GetBitmapsFromFile(string fileName, Size smallSize, Size largeSize)
        {
            using (Bitmap picture = LoadBitmap(fileName))
            {
                return new Bitmap[] { Scale(picture, smallSize), Scale(picture, largeSize) };
            }
        }

        private static Bitmap LoadBitmap(string fileName)
        {
            // A copy of the decoded image frees the file at once (GDI+ keeps the stream otherwise).
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (Image image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        private static Bitmap Scale(Image picture, Size size)
        {
            float factor = Math.Min((float)size.Width / picture.Width, (float)size.Height / picture.Height);
            int width = Math.Max(1, (int)Math.Round(picture.Width * factor));
            int height = Math.Max(1, (int)Math.Round(picture.Height * factor));

            Bitmap bitmap = new Bitmap(size.Width, size.Height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Transparent);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(picture, (size.Width - width) / 2, (size.Height - height) / 2, width, height);
            }
            return bitmap;
        }
    }
}
