using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace ZalraTia
{
    public static class ImageClass
    {
        private static readonly Dictionary<string, Image> images = new Dictionary<string, Image>();

        /// <summary>
        /// Draws the embedded image PaintBubblesRelax.imageName stretched to sz at (x, y). Each image
        /// is loaded once and kept.
        /// </summary>
        public static void DrawImage(string imageName, IntPtr hdc, int x, int y, Size sz)
        {
            Image image;
            if (!images.TryGetValue(imageName, out image))
            {
                image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("PaintBubblesRelax." + imageName));
                images.Add(imageName, image);
            }
            using (Graphics g = Graphics.FromHdc(hdc))
            {
                g.DrawImage(image, new Rectangle(x, y, sz.Width, sz.Height));
            }
        }
    }
}
