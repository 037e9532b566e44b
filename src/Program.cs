/*
 * Picks the small or large playing field from the resolution in Options and binds its Start, Reset
 * and CleanPaint to delegates. It then fills a screen-sized form with the field, hangs Reset and
 * Clean on the menu, and starts the field before the message loop runs.
 */
using System;
using System.Windows.Forms;

namespace ZalraTia
{
    static class Program
    {
        /// <summary>
        /// One form over the whole screen, as on the device, holding the field laid out for the
        /// screen's resolution.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Panel field;
            Action start, reset, clean;
            ScreenResolution res = Options.Instance.ScreenResolution;
            // Only these two resolutions take the small field. An unknown screen falls back to
            // n240x320 in Options and so also gets the small one.
            if (res == ScreenResolution.n240x320 || res == ScreenResolution.n320x320)
            {
                var small = new BubbleFieldCtrl240x320();
                field = small;
                start = small.Start;
                reset = small.Reset;
                clean = small.CleanPaint;
            }
            else
            {
                var large = new BubbleFieldCtrl480x800();
                field = large;
                start = large.Start;
                reset = large.Reset;
                clean = large.CleanPaint;
            }

            var form = new Form();
            // With a manual start position, the Bounds set next place the form over the whole
            // primary screen.
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = Screen.PrimaryScreen.Bounds;
            form.Menu = new MainMenu(new[] {
                new MenuItem("Reset", (s, e) => reset()),
                new MenuItem("Clean", (s, e) => clean())
            });
            field.Dock = DockStyle.Fill;
            form.Controls.Add(field);
            // Start is called before Application.Run, while the form is not yet shown.
            start();

            Application.Run(form);
        }
    }
}
