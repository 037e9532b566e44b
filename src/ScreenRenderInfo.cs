using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ZalraTia
{
    /// <summary>
    /// The off-screen buffer, with a Graphics and an HDC on it. The HDC comes from a Graphics of its
    /// own, since a Graphics whose HDC is out takes no other call.
    /// </summary>
    public class ScreenRenderInfo : IDisposable
    {
        private Graphics hdcGraphics;

        public Bitmap ScrBuffer { get; private set; }
        public Graphics ScrGraphics { get; private set; }
        public IntPtr ScrHdc { get; private set; }

        public ScreenRenderInfo(int width, int height)
        {
            ScrBuffer = new Bitmap(width, height, PixelFormat.Format32bppRgb);
            ScrGraphics = Graphics.FromImage(ScrBuffer);
            hdcGraphics = Graphics.FromImage(ScrBuffer);
            ScrHdc = hdcGraphics.GetHdc();
        }

        /// <summary>
        /// The HDC goes back first: a Graphics finalized with its HDC out ends the Mono process.
        /// </summary>
        public void Dispose()
        {
            hdcGraphics.ReleaseHdc(ScrHdc);
            hdcGraphics.Dispose();
            ScrGraphics.Dispose();
            ScrBuffer.Dispose();
        }
    }
}
