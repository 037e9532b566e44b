/*
 * Holds the program-wide settings in one instance built once for the whole program: the screen
 * resolution, read from the primary screen's size, and two sound switches that start on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalraTia
{
    public class Options
    {
        public static readonly Options Instance = new Options();

        public ScreenResolution ScreenResolution { get; set; }
        public bool PlaySoundWhenBubbleAppears { get; set; }
        public bool PlaySoundWhenUserSquashesBubble { get; set; }

        private Options()
        {
            ScreenResolution = ResolutionOf(Screen.PrimaryScreen.Bounds.Size);
            PlaySoundWhenBubbleAppears = true;
            PlaySoundWhenUserSquashesBubble = true;
        }

        /// <summary>
        /// The resolution named by the screen's width x height, n240x320 when none is.
        /// </summary>
        private static ScreenResolution ResolutionOf(Size screen)
        {
            ScreenResolution res;
            // A 320x320 screen tries the name n320x320 and matches; a 1024x768 screen names no
            // member, so TryParse fails and the fallback below is returned.
            if (Enum.TryParse("n" + screen.Width + "x" + screen.Height, out res))
                return res;
            return ScreenResolution.n240x320;
        }
    }
}
