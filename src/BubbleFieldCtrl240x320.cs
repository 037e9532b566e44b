/*
 * Runs a timed bubble-tapping game inside a panel, drawing everything into an off-screen buffer
 * and then copying that buffer, whole or in part, onto the control. The constructor builds a grid
 * of visible bubbles, loads two embedded sounds, starts the animation engine and creates two
 * timers that stay disabled until Start. Once started, the one-second tick brings back up to five
 * bubbles that have been hidden longer than T1, recounts the visible ones, redraws the status bar
 * and copies the buffer to the screen. A tap hides the first bubble it hits, draws that bubble's
 * pressed image and refreshes only the area it changed. When the countdown measured from start
 * runs out, EmitGameOver stops both timers, renders the closing text in place of the field and
 * raises GameOver.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Media;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace ZalraTia
{
    /// <summary>
    /// Drawing always goes into screenRenderInfo first; nothing reaches the screen until
    /// UpdateScreen, UpdateRectangle or OnPaint copies the buffer, so rendering and presenting are
    /// separate steps that callers must pair.
    /// </summary>
    public class BubbleFieldCtrl240x320 : System.Windows.Forms.Panel
    {
        #region [...] Fonts.

        private Font font_t12r, font_t12b,
                     font_t11r, font_t11b,
                     font_t10r, font_t10b,
                     font_t9r, font_t9b,
                     font_t8r, font_t8b,
                     font_t7r, font_t7b,
                     font_t6r, font_t6b;

        #endregion [...] Fonts.

        #region ... Members.

        /// <summary>
        /// Off-screen buffer with its Graphics and device context; every Draw method here targets
        /// it. OnResize replaces it, so any held reference to its Graphics goes stale after a
        /// resize.
        /// </summary>
        protected ScreenRenderInfo screenRenderInfo;
        
        /// <summary>
        /// Strip 23 pixels high holding the top of the background with the bar image drawn over it;
        /// RenderBackground builds it and RenderBar paints it under the bar text on every redraw.
        /// </summary>
        protected Bitmap barBitmap;

        protected AnimationEngine ai;
        /// <summary>
        /// Played when a bubble is squashed (drip sound).
        /// </summary>
        private SoundPlayer player;
        /// <summary>
        /// Played once per tick in which at least one hidden bubble is eligible to reappear (bounce
        /// sound).
        /// </summary>
        private SoundPlayer player2;

        #endregion

        #region [...] Propetries.

        /// <summary>
        /// Shown as the number of bubbles left; recounted from visible bubbles on every tick and
        /// decremented on each hit between ticks.
        /// </summary>
        public int MaxBubblesOnLevel = 0;
        public int CurrentVisible = 0;
        public int Hits = 0;
        public int Misses = 0;
        public int Total = 0;
        public int Score = 0;

        #endregion [...] Propetries.
        #region [...] Events.

        int hIndex = 0;

        private bool gameOver = false;
        public event EventHandler GameOver;

        /// <summary>
        /// The flag is set before Render so that Render draws the closing text instead of the
        /// bubbles and bar; Invalidate then lets OnPaint copy the new buffer. Timers are stopped
        /// first so no tick can redraw the field over it.
        /// </summary>
        private void EmitGameOver()
        {
            gameOver = true;
            Stop();
            Render();
            this.Invalidate();

            if (GameOver != null)
                GameOver(this, new EventArgs());
        }

        #endregion [...] Events.

        protected LED led = new LED();

        private DateTime lastUpdate = DateTime.Now;
        /// <summary>
        /// Milliseconds a squashed bubble must stay hidden before a tick may show it again; Reset
        /// raises it to 10000.
        /// </summary>
        public int T1 = 2000;
        public int T2 = 4000;
        public int Level = 1;
        public int BubblesToApear = 1;
        /// <summary>
        /// Game length in minutes; the constructor sets it to 1 through 4, and Reset keeps that
        /// value.
        /// </summary>
        int gameTime = 2;
        int hOffset = 10;
        /// <summary>
        /// Set at construction and by Reset, so the countdown runs from then, not from when Start
        /// is called.
        /// </summary>
        DateTime start = DateTime.Now; 


        #region [...] Timer_Tick(object sender, EventArgs e).

        /// <summary>
        /// Game tick at 1000 ms, driving bubble reappearance, the countdown and bar refresh.
        /// </summary>
        protected System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer();
        /// <summary>
        /// Ticks every 10000 ms to rotate the message index and colour.
        /// </summary>
        protected System.Windows.Forms.Timer timer2 = new System.Windows.Forms.Timer();
        private Color advertisementColor = Color.Wheat;
        protected Color[] AdvertisementColors = new[]{Color.Red, Color.OrangeRed, Color.Orange, Color.Gold, Color.Yellow, Color.YellowGreen, Color.Chartreuse, Color.DeepSkyBlue, Color.DarkOrchid, Color.White};

        /// <summary>
        /// Every 10 seconds this advances hIndex, wrapping it to 0, and picks a new
        /// advertisementColor. Next(0, Length) yields 0 to 9, so the index stays within the array.
        /// With no messages, hIndex is reset to 0 on every tick.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {

            var rnd = new Random();
            hIndex++;
            if (hIndex >= News.Instance.Messages.Count)
                hIndex = 0;
            advertisementColor = AdvertisementColors[rnd.Next(0, AdvertisementColors.Length)];
            
        }
        
        public List<Bubble> Bubbles = new List<Bubble>();
        protected int rows = 13;
        protected int columns = 6;

        /// <summary>
        /// Runs once a second while started. Any exception is swallowed, so a failing tick skips
        /// its remaining steps but the timer keeps firing.
        /// </summary>
        void timer1_Tick(object sender, EventArgs e)
        {
            try
            {

                Rectangle screenRect = Screen.PrimaryScreen.Bounds;
                // A landscape screen that is 240 pixels high is turned back to portrait each tick,
                // since the grid and bar are laid out for portrait.
                if (screenRect.Width > screenRect.Height)
                {
                    if (screenRect.Height == 240)
                    {
                        try
                        {
                            SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
                        }
                        catch (Exception)
                        {
                            // This is for devices that don't have landscape mode
                        }
                    }
                }
                // Remaining time is start plus gameTime minutes minus now; at zero or below the
                // game ends and this tick does nothing else.
                if ((start.AddMinutes(gameTime) - DateTime.Now).Ticks <= 0)
                {
                    EmitGameOver();
                    return;
                }
                var rnd = new Random();

                // Populate and randomly select bubbles to show

                // Get invisible bubbles older than T1
                var candidates = new List<Bubble>();
                for (int i = 0; i < Bubbles.Count; i++)
                {
                    if (!Bubbles[i].IsVisible)
                    {
                        // Created is reset when a bubble is squashed, so with T1 at 10000 a bubble
                        // hit at 12:00:00 becomes a candidate on the first tick after 12:00:10.
                        if ((DateTime.Now - Bubbles[i].Created) > TimeSpan.FromMilliseconds(T1))
                            candidates.Add(Bubbles[i]);
                    }
                }
                if (candidates.Count > 0)
                {
                    // The sound plays once per tick, however many bubbles come back.
                    if (Options.Instance.PlaySoundWhenBubbleAppears)
                        player2.Play();
                    // At most five bubbles return per tick; each pick is removed from the
                    // candidates so none is chosen twice, and the loop breaks early when the list
                    // runs out.
                    for (int x = 0; x < 5; x++)
                    {
                        if (candidates.Count > 0)
                        {
                            int ib = rnd.Next(0, candidates.Count);
                            var b = candidates[ib];
                            candidates.Remove(b);
                            // Next(0, 7) yields 0 to 6, giving each returning bubble a new random
                            // colour.
                            b.BubbleColor = (BubbleColor)rnd.Next(0, 7);
                            // Clearing the overlay names drops the pressed image, so the bubble is
                            // redrawn plain.
                            b.ImageNames.Clear();
                            b.IsVisible = true;
                            b.Created = DateTime.Now;
                            // Draws only into the buffer; UpdateScreen at the end of the tick
                            // shows it.
                            RenderBubble(b);
                            continue;
                        }
                        break;
                    }

                }
                // Recounted from scratch so the shown count matches the grid even after the
                // per-hit decrements.
                MaxBubblesOnLevel = 0;
                for (int i = 0; i < Bubbles.Count; i++)
                {
                    if (Bubbles[i].IsVisible)
                    {
                        MaxBubblesOnLevel++;
                    }
                }

                RenderBar();

                UpdateScreen();
            }
            catch
            {
            }
        }
        
        #endregion [...] Timer_Tick(object sender, EventArgs e).

        #region [...] Constructor, Dispose, etc.

        /// <summary>
        /// Game length is chosen before anything else so RenderBar can show a countdown from the
        /// start. The buffer is sized to the primary screen here; OnResize later rebuilds it at the
        /// control's own size.
        /// </summary>
        public BubbleFieldCtrl240x320()
        {
            var rnd = new Random();
            gameTime = rnd.Next(1, 5);

            CreateFonts();


            SetUpBubbles();
            SetUpPlayers();

            ai = new AnimationEngine();

            timer1.Interval = 1000;
            timer1.Tick += timer1_Tick;
            timer1.Enabled = false;

            timer2.Interval = 10000;
            timer2.Tick += timer2_Tick;
            timer2.Enabled = false;


            Size newScreenSize = Screen.PrimaryScreen.Bounds.Size;
            screenRenderInfo = new ScreenRenderInfo(newScreenSize.Width, newScreenSize.Height);

            barBitmap = new Bitmap(newScreenSize.Width, 23, PixelFormat.Format32bppRgb);

            ai.Start();
        }

        /// <summary>
        /// Resumes both timers; the countdown is not paused by Stop, because it is measured from
        /// start rather than from ticks.
        /// </summary>
        public void Start()
        {
            timer1.Enabled = true;
            timer2.Enabled = true;
        }

        public void Stop()
        {
            timer2.Enabled = false;
            timer1.Enabled = false;
        }

        /// <summary>
        /// Restarts the countdown and scores, rebuilds a full grid with new colours, draws and
        /// shows it at once, then starts the timers. T1 becomes 10000 here, longer than the 2000
        /// used before the first Reset.
        /// </summary>
        public void Reset()
        {
            gameOver = false;
            start = DateTime.Now;
            T1 = 10000;
            T2 = 4000;
            CurrentVisible = 0;
            Hits = 0;
            Misses = 0;
            Total = 0;
            Score = 0;

            SetUpBubbles();

            this.Render();
            this.UpdateScreen();

            Start();
        }
        /// <summary>
        /// Removes every pressed overlay and redraws the whole field without changing which bubbles
        /// are visible.
        /// </summary>
        public void CleanPaint()
        {
            for (int i = 0; i < Bubbles.Count; i++)
            {
                Bubbles[i].ImageNames.Clear();
            }
            this.Render();
            this.UpdateScreen();
        }
        /// <summary>
        /// Releases the timers, both sound players, the animation engine, the buffer, the bar
        /// bitmap and each created font; fonts that were never created are skipped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ai.Dispose();
            timer1.Dispose();
            timer2.Dispose();
            player.Dispose();
            player2.Dispose();
            base.Dispose(disposing);
            screenRenderInfo.Dispose();
            barBitmap.Dispose();
            foreach (var f in new[] { font_t12r, font_t12b, font_t11r, font_t11b, font_t10r, font_t10b, font_t9r, font_t9b, font_t8r, font_t8b, font_t7r, font_t7b, font_t6r, font_t6b })
                if (f != null)
                    f.Dispose();
        }

        #endregion [...] Constructor, Dispose, etc.

        /// <summary>
        /// Taps are ignored after game over. Errors anywhere are swallowed, so a failed tap changes
        /// nothing on screen beyond what was already done.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            
            try
            {
                base.OnMouseDown(e);
                if (gameOver)
                    return;
                Rectangle rs = this.Bounds;

                // Clip is the area below the 23-pixel bar: for a control at (0,0) sized 240x320,
                // the offset gives (0,23,240,320) and the intersection trims it to (0,23,240,297),
                // so the 120x120 pressed image cannot overwrite the bar.
                rs.Offset(0, 23);
                rs.Intersect(this.Bounds);
                screenRenderInfo.ScrGraphics.SetClip(rs);



                foreach (var b in Bubbles)
                {
                    // Only the first bubble in list order that contains the point is handled; the
                    // break stops overlapping neighbours from being squashed by the same tap.
                    if (b.PtInRect2(new Point(e.X, e.Y)))
                    {
                        Hits++;
                        CurrentVisible--;
                        
                        if (Options.Instance.PlaySoundWhenUserSquashesBubble)
                        {
                            player.Play();
                        }

                        try
                        {

                            MaxBubblesOnLevel--;

                            b.IsVisible = false;
                            // Resetting Created starts the T1 wait before the bubble can reappear.
                            b.Created = DateTime.Now;
                            string s = b.GetPressedImageName();
                            // Stored as an overlay so later redraws of this bubble repeat the
                            // pressed image until a tick or CleanPaint clears it.
                            b.ImageNames.Add(s);


                            // The pressed image is 120x120 centred on the bubble and moved 6
                            // pixels down; only that rectangle and the bar are copied to the
                            // screen.
                            DrawImage(s, b.Location.X - 60, b.Location.Y - 60 + 6, new Size(120, 120));
                            UpdateRectangle(new Rectangle(b.Location.X - 60, b.Location.Y - 60 + 6, 120, 120));
                            UpdateBar();

                            break;
                        }
                        catch (Exception)
                        {
                            break;
                        }

                    }
                }

                // Restores the full clip so later drawing, such as RenderBar, is not limited to
                // the bubble area.
                screenRenderInfo.ScrGraphics.SetClip(this.Bounds);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Setting either dimension rebuilds the whole grid, making every bubble visible with a
        /// fresh colour.
        /// </summary>
        public int Rows
        {
            get { return rows; }
            set
            {
                rows = value;
                SetUpBubbles();
            }
        }
        public int Columns
        {
            get { return columns; }
            set
            {
                columns = value;
                SetUpBubbles();
            }
        }

        /// <summary>
        /// Builds a staggered grid: row r sits at y = 18 + 28r starting from r = 1, even rows at x
        /// = 18 + 32c and odd rows at x = 3 + 32c with c = 0 skipped. For 240x320, OnResize gives
        /// rows 10 and columns 7; this branch then makes 7 bubbles per row, at x 18 to 210 on even
        /// rows and 35 to 227 on odd rows, for 70 in all, the last row at y 298.
        /// </summary>
        protected void SetUpBubbles()
        {
            Bubbles.Clear();

            Random rnd = new Random();

            ScreenResolution res = Options.Instance.ScreenResolution;
            // Here the loop stops at c < columns, so even rows get columns bubbles and odd rows,
            // which skip c = 0, get one fewer.
            if (res == ScreenResolution.n320x320)
            {
                for (int r = 1; r < rows + 1; r++)
                {
                    for (int c = 0; c < columns; c++)
                    {
                        if (r % 2 == 0)
                        {
                            if (c != columns)
                            {
                                var b = new Bubble(new Point(18 + 32 * c, 18 + 28 * r), (BubbleColor)rnd.Next(0, 7));
                                b.IsVisible = true;
                                Bubbles.Add(b);
                            }
                        }
                        else
                        {
                            if (c != 0)
                            {
                                var b = new Bubble(new Point(3 + 32 * c, 18 + 28 * r), (BubbleColor)rnd.Next(0, 7));
                                b.IsVisible = true;
                                Bubbles.Add(b);
                            }
                        }
                    }
                }
            }
            else
            {
                for (int r = 1; r < rows + 1; r++)
                {
                    // The extra column lets odd rows still get columns bubbles after skipping c =
                    // 0, while even rows drop c = columns.
                    for (int c = 0; c < columns + 1; c++)
                    {
                        if (r % 2 == 0)
                        {
                            if (c != columns)
                            {
                                var b = new Bubble(new Point(18 + 32 * c, 18 + 28 * r), (BubbleColor)rnd.Next(0, 7));
                                b.IsVisible = true;
                                Bubbles.Add(b);
                            }
                        }
                        else
                        {
                            if (c != 0)
                            {
                                var b = new Bubble(new Point(3 + 32 * c, 18 + 28 * r), (BubbleColor)rnd.Next(0, 7));
                                b.IsVisible = true;
                                Bubbles.Add(b);
                            }
                        }
                    }
                }
            }
            // Every new bubble is visible, so the count left starts at the grid size.
            MaxBubblesOnLevel = Bubbles.Count;
        }

        /// <summary>
        /// Draws the colour image at 42x42 centred on Location, then each stored overlay on top in
        /// the order added. Hidden bubbles are not drawn, so the background beneath stays visible
        /// only if it was redrawn first.
        /// </summary>
        protected void RenderBubble(Bubble b)
        {
            string imageName = "";

            switch (b.BubbleColor)
            {
                case BubbleColor.Blue:
                    imageName = "btn_blue.png";
                    break;
                case BubbleColor.Brown:
                    imageName = "btn_brown.png";
                    break;
                case BubbleColor.Green:
                    imageName = "btn_green.png";
                    break;
                case BubbleColor.Purple:
                    imageName = "btn_purpple.png";
                    break;
                case BubbleColor.Red:
                    imageName = "btn_red.png";
                    break;
                case BubbleColor.Turquoise:
                    imageName = "btn_turquoise.png";
                    break;
                case BubbleColor.Yellow:
                    imageName = "btn_yellow.png";
                    break;
            }
            

            try
            {
                if (b.IsVisible)
                {
                    DrawImage(imageName,
                        b.Location.X - 21,
                        b.Location.Y - 21,
                        new Size(42, 42));
				
                    foreach (string s in b.ImageNames)
                    {

                        DrawImage(s,
                            b.Location.X - 21,
                            b.Location.Y - 21,
                            new Size(42, 42));
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Clips to the area below the bar, as OnMouseDown does, so bubbles near the top cannot
        /// cover the status bar, then restores the full clip.
        /// </summary>
        protected void RenderBubbles()
        {
            Rectangle rs = this.Bounds;
            rs.Offset(0, 23);
            rs.Intersect(this.Bounds);
            screenRenderInfo.ScrGraphics.Clip = new Region(rs);

            for (int i = 0; i < Bubbles.Count; i++)
            {
                Bubble b = Bubbles[i];
                RenderBubble(b);
            }
            screenRenderInfo.ScrGraphics.Clip = new Region(this.Bounds);
        }

        /// <summary>
        /// Rebuilds the buffer and bar strip at the new size before drawing into them. Rows are
        /// (height - 49) / 26 and columns width / 32; at 240x320 that is 271 / 26 = 10 rows and 7
        /// columns. The grid is rebuilt, which undoes any progress, and the result is only
        /// rendered, not shown.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {

            if (screenRenderInfo != null) screenRenderInfo.Dispose();
            if (barBitmap != null) barBitmap.Dispose();


            screenRenderInfo = new ScreenRenderInfo(this.Size.Width, this.Size.Height);

            barBitmap = new Bitmap(this.Size.Width, 23, PixelFormat.Format32bppRgb);

            rows = ((this.Size.Height - 23 - 26) / 26);
            columns = (this.Size.Width / 32);
            SetUpBubbles();

            this.Render();
        }

        /// <summary>
        /// Background must come first because RenderBackground also rebuilds barBitmap from the
        /// fresh background that RenderBar paints.
        /// </summary>
        protected void Render()
        {
            RenderBackground();
            if (gameOver)
                RenderGameOverInfo();
            else
            {
                RenderBubbles();
                RenderBar();
            }      
        }
        /// <summary>
        /// After drawing the background into the buffer, the buffer's top-left is copied into
        /// barBitmap and the bar image, at a fixed 240x23, is drawn over it through the bitmap's
        /// device context, which must be released before the Graphics is disposed.
        /// </summary>
        protected void RenderBackground()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            DrawImage("bg2.png", 0, 0, new Size(Bounds.Width, Bounds.Height));
            Graphics gr = Graphics.FromImage(barBitmap);
            gr.DrawImage(screenRenderInfo.ScrBuffer, 0, 0);
            IntPtr hdc = gr.GetHdc();
            ImageClass.DrawImage("bar.png", hdc, 0, 0, new Size(240, 23));
			
            gr.ReleaseHdc(hdc);
            gr.Dispose();
            sw.Stop();
            sw.Reset();
        }
        /// <summary>
        /// Renders the bar into the buffer and copies just the top 23 rows to the screen.
        /// </summary>
        protected void UpdateBar()
        {
            RenderBar();
            UpdateRectangle(new Rectangle(0, 0, Bounds.Width, 23));
        }
        /// <summary>
        /// Draws the closing screen text into the buffer. Six local fonts are created for each call
        /// and disposed at the end; on 320x320 the first set is disposed and replaced by sizes two
        /// points smaller.
        /// </summary>
        protected void RenderGameOverInfo()
        {
            var regularFont_s = new Font("tahoma", 8, FontStyle.Regular);
            var linkFont_s = new Font("tahoma", 9, FontStyle.Underline);
            var boldFont_s = new Font("tahoma", 9, FontStyle.Bold);
            var mailFont_s = new Font("tahoma", 8, FontStyle.Regular);
            var link1Font_s = new Font("tahoma", 9, FontStyle.Underline);
            var boldFont1_s = new Font("tahoma", 8, FontStyle.Regular);
            string s1 = "Are there any features you would like to have? We appreciate your feedback. Let us know your opinion, send your suggestions and support questions:";
            string s2 = @"http://zalratia.com/support";
            string s3 = "For support email us at:";
            string s4 = "support@zalratia.com";

            var res = Options.Instance.ScreenResolution;
            // Every text block below is inset 15 pixels on each side by Inflate(-15, 0); the long
            // message wraps inside its 160-pixel-tall box, while the heading uses NoWrap.
            if (res != ScreenResolution.n320x320)
            {
                var rt2 = new Rectangle(10, 10, Bounds.Width - 10, 48);
                var sf = new StringFormat { LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap };
                DrawText("Paint Relax Lite 1.1", font_t12r, Color.White, rt2, sf);


                sf = new StringFormat { LineAlignment = StringAlignment.Near, Alignment = StringAlignment.Near, FormatFlags = 0 };
                var rt = new Rectangle(Bounds.X, Bounds.Y + (50), Bounds.Width, 160);
                rt.Inflate(-15, 0);
                DrawText(s1, boldFont1_s, Color.White, rt, sf);

                sf.LineAlignment = StringAlignment.Center;
                sf.Alignment = StringAlignment.Center;
                sf.FormatFlags = 0;
                rt = new Rectangle(Bounds.X, Bounds.Y + (50) + (50), Bounds.Width, 30);
                rt.Inflate(-15, 0);
                DrawText(s2, linkFont_s, Color.Gold, rt, sf);

                sf = new StringFormat { LineAlignment = StringAlignment.Near, Alignment = StringAlignment.Near, FormatFlags = StringFormatFlags.NoWrap };
                rt = new Rectangle(Bounds.X, Bounds.Y + (50) + (50) + 30, Bounds.Width, 30);
                rt.Inflate(-15, 0);
                DrawText(s3, mailFont_s, Color.White, rt, sf);

                sf.LineAlignment = StringAlignment.Center;
                sf.Alignment = StringAlignment.Center;
                sf.FormatFlags = 0;
                rt = new Rectangle(Bounds.X, Bounds.Y + (50) + (50) + 30 + 20, Bounds.Width, 30);
                rt.Inflate(-15, 0);
                DrawText(s4, link1Font_s, Color.Gold, rt, sf);

                rt = new Rectangle(Bounds.X, Bounds.Y + 250, Bounds.Width, 40);
                sf.LineAlignment = StringAlignment.Center;
                sf.Alignment = StringAlignment.Center;
                sf.FormatFlags = 0;
                DrawText("Thanks for playing", font_t12r, Color.White, rt, sf);

            }
            else
            {
                // The set created above is disposed here because these variables are reassigned,
                // and only the final set is disposed after the branch.
                foreach (var f in new[] { regularFont_s, linkFont_s, boldFont_s, mailFont_s, link1Font_s, boldFont1_s })
                    f.Dispose();
                regularFont_s = new Font("tahoma", 6, FontStyle.Regular);
                linkFont_s = new Font("tahoma", 7, FontStyle.Underline);
                boldFont_s = new Font("tahoma", 7, FontStyle.Bold);
                mailFont_s = new Font("tahoma", 6, FontStyle.Regular);
                link1Font_s = new Font("tahoma", 7, FontStyle.Underline);
                boldFont1_s = new Font("tahoma", 6, FontStyle.Regular);
                var rt2 = new Rectangle(0, 5, 320, 48);
                var sf = new StringFormat { LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap };
                DrawText("Paint Relax Lite 1.1", font_t10r, Color.White, rt2, sf);


                sf = new StringFormat { LineAlignment = StringAlignment.Near, Alignment = StringAlignment.Near, FormatFlags = 0 };
                var rt = new Rectangle(Bounds.X, Bounds.Y + (50), Bounds.Width, 60);
                rt.Inflate(-15, 0);
                DrawText(s1, boldFont1_s, Color.White, rt, sf);

                sf.LineAlignment = StringAlignment.Center;
                sf.Alignment = StringAlignment.Center;
                sf.FormatFlags = 0;
                rt = new Rectangle(Bounds.X, Bounds.Y + (50) + (90), Bounds.Width, 20);
                rt.Inflate(-15, 0);
                DrawText(s2, linkFont_s, Color.Gold, rt, sf);

                sf = new StringFormat { LineAlignment = StringAlignment.Near, Alignment = StringAlignment.Near, FormatFlags = StringFormatFlags.NoWrap };
                rt = new Rectangle(Bounds.X, Bounds.Y + (50) + (90) + (40), Bounds.Width, 20);
                rt.Inflate(-15, 0);
                DrawText(s3, mailFont_s, Color.White, rt, sf);

                sf.LineAlignment = StringAlignment.Center;
                sf.Alignment = StringAlignment.Center;
                sf.FormatFlags = 0;
                rt = new Rectangle(Bounds.X, Bounds.Y + (50) + (90) + (40) + (40), Bounds.Width, 30);
                rt.Inflate(-15, 0);
                DrawText(s4, link1Font_s, Color.Gold, rt, sf);

                rt = new Rectangle(Bounds.X, Bounds.Y + 250, Bounds.Width, 40);
                sf.LineAlignment = StringAlignment.Center;
                sf.Alignment = StringAlignment.Center;
                sf.FormatFlags = 0;
                DrawText("Thanks for playing", font_t10r, Color.White, rt, sf);
            }
            foreach (var f in new[] { regularFont_s, linkFont_s, boldFont_s, mailFont_s, link1Font_s, boldFont1_s })
                f.Dispose();

        }
        /// <summary>
        /// Repaints the bar strip, then the hit count padded to seven digits (42 shows as 0000042),
        /// the bubbles left and the remaining time. With gameTime 3 and 75 seconds gone, dt is 1:45
        /// and shows 00:01:45; an expired timer shows zeros instead of a negative span.
        /// </summary>
        protected void RenderBar()
        {
            var sw = new Stopwatch();
            sw.Start();
            TimeSpan dt = start.AddMinutes(gameTime) - DateTime.Now;
            Rectangle rs = new Rectangle(0, 0, Bounds.Width, 23);
            // Clipping to the bar keeps text from spilling into the bubble area; the full clip is
            // restored at the end.
            screenRenderInfo.ScrGraphics.SetClip(rs);
            screenRenderInfo.ScrGraphics.DrawImage(barBitmap, 0, 0);
            DrawText("Hits:", font_t8r, Color.Wheat, 5, 4);
            DrawText(Hits.ToString("D7"), font_t8r, Color.White, 30, 4);
            DrawText("Bubbles left:", font_t8r, Color.Wheat, 80, 4);
            DrawText(MaxBubblesOnLevel.ToString(), font_t8r, Color.White, 145, 4);
            DrawText("Time:", font_t8r, Color.Wheat, 160, 4);
            if (dt.Ticks > 0)
                DrawText(String.Format("{0:D2}:{1:D2}:{2:D2}", dt.Hours, dt.Minutes, dt.Seconds), font_t8r, Color.White, 195, 4);
            else
                DrawText("00:00:00", font_t8r, Color.White, 195, 4);
            screenRenderInfo.ScrGraphics.SetClip(Bounds);

            sw.Stop();
            sw.Reset();
        }

        /// <summary>
        /// Left empty so the control is not cleared before OnPaint covers it with the buffer,
        /// avoiding a flash of the background colour.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // do nothing here
        }

        /// <summary>
        /// Copies the whole buffer, or clears to BackColor when there is no buffer image; drawing
        /// errors are swallowed.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (screenRenderInfo.ScrBuffer != null)
                {
                    var sw = new Stopwatch();
                    sw.Start();
                    e.Graphics.DrawImage(screenRenderInfo.ScrBuffer, 0, 0);
                    sw.Stop();
                    sw.Reset();
                }
                else
                {
                    e.Graphics.Clear(BackColor);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Draws the buffer straight onto the control instead of waiting for a paint message, so
        /// tick and reset changes appear at once.
        /// </summary>
        public virtual void UpdateScreen()
        {
            try
            {
                if (screenRenderInfo.ScrBuffer != null)
                {
                    var sw = new Stopwatch();
                    sw.Start();
                    Graphics gfx = this.CreateGraphics();
                    gfx.DrawImage(screenRenderInfo.ScrBuffer, 0, 0);
                    gfx.Dispose();
                    sw.Stop();
                    sw.Reset();
                }
                else
                {
                    Graphics gfx = this.CreateGraphics();
                    gfx.Clear(this.BackColor);
                    gfx.Dispose();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Source and destination rectangles are the same, so only that region of the buffer is
        /// copied to the same place. Unlike UpdateScreen, errors here reach the caller.
        /// </summary>
        public virtual void UpdateRectangle(Rectangle r)
        {
            var sw = new Stopwatch();
            sw.Start();
            using (Graphics gfx = this.CreateGraphics())
            {
                gfx.DrawImage(screenRenderInfo.ScrBuffer, r, r, GraphicsUnit.Pixel);
            }
            sw.Stop();
            sw.Reset();
        }


        /// <summary>
        /// Draws a named image into the buffer through its device context, at position x, y and
        /// size sz.
        /// </summary>
        public void DrawImage(string imageName, int x, int y, Size sz)
        {
            ImageClass.DrawImage(imageName, screenRenderInfo.ScrHdc, x, y, sz);
        }

        /// <summary>
        /// Draws at the given point in the buffer; null or empty strings are skipped and drawing
        /// errors are swallowed.
        /// </summary>
        public void DrawText(string str, Font font, Color clr, int x, int y)
        {
            try
            {
                if (!String.IsNullOrEmpty(str))
                {
                    SizeF sizel = screenRenderInfo.ScrGraphics.MeasureString(str, font);
                    var rct = new Rectangle(x, y, (int)sizel.Width, (int)sizel.Height);
                    using (var brush = new SolidBrush(clr))
                        screenRenderInfo.ScrGraphics.DrawString(str, font, brush, rct.X, rct.Y);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Draws within the rectangle using the format's alignment and wrapping; null or empty
        /// strings are skipped.
        /// </summary>
        public void DrawText(string str, Font font, Color clr, Rectangle r, StringFormat sf)
        {
            try
            {
                if (!String.IsNullOrEmpty(str))
                {
                    using (var brush = new SolidBrush(clr))
                        screenRenderInfo.ScrGraphics.DrawString(str, font, brush, r, sf);
                }
            }
            catch
            {
            }
        }


        public void DrawText(string str, Font font, Color clr, int x, int y, StringFormat sf)
        {
            try
            {
                if (!String.IsNullOrEmpty(str))
                {
                    using (var brush = new SolidBrush(clr))
                        screenRenderInfo.ScrGraphics.DrawString(str, font, brush, x, y, sf);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Loads the two wave sounds from resources embedded in the executing assembly.
        /// </summary>
        private void SetUpPlayers()
        {
            var st = Assembly.GetExecutingAssembly().GetManifestResourceStream("PaintBubblesRelax.drip.wav");
            player = new SoundPlayer(st);
            st = Assembly.GetExecutingAssembly().GetManifestResourceStream("PaintBubblesRelax.bounce.wav");

            player2 = new SoundPlayer(st);
        }


        /// <summary>
        /// On 320x320, each font is created smaller under the same name: font_t12r and font_t12b
        /// by 3 points, so they are 9 points there, and the others by 2.
        /// </summary>
        private void CreateFonts()
        {
            var res = Options.Instance.ScreenResolution;
            if (res == ScreenResolution.n320x320)
            {
                font_t12r = new Font("tahoma", 9, FontStyle.Regular);
                font_t12b = new Font("tahoma", 9, FontStyle.Regular);
                font_t10r = new Font("tahoma", 8, FontStyle.Regular);
                font_t10b = new Font("tahoma", 8, FontStyle.Bold);
                font_t9r = new Font("tahoma", 7, FontStyle.Regular);
                font_t9b = new Font("tahoma", 7, FontStyle.Bold);
                font_t8r = new Font("tahoma", 6, FontStyle.Regular);
                font_t8b = new Font("tahoma", 6, FontStyle.Bold);
                font_t7r = new Font("tahoma", 5, FontStyle.Regular);
                font_t7b = new Font("tahoma", 5, FontStyle.Bold);
                font_t6r = new Font("tahoma", 4, FontStyle.Regular);
                font_t6b = new Font("tahoma", 4, FontStyle.Bold);
            }
            else
            {
                font_t12r = new Font("tahoma", 12, FontStyle.Regular);
                font_t12b = new Font("tahoma", 12, FontStyle.Regular);
                font_t10r = new Font("tahoma", 10, FontStyle.Regular);
                font_t10b = new Font("tahoma", 10, FontStyle.Bold);
                font_t9r = new Font("tahoma", 9, FontStyle.Regular);
                font_t9b = new Font("tahoma", 9, FontStyle.Bold);
                font_t8r = new Font("tahoma", 8, FontStyle.Regular);
                font_t8b = new Font("tahoma", 8, FontStyle.Bold);
                font_t7r = new Font("tahoma", 7, FontStyle.Regular);
                font_t7b = new Font("tahoma", 7, FontStyle.Bold);
                font_t6r = new Font("tahoma", 6, FontStyle.Regular);
                font_t6b = new Font("tahoma", 6, FontStyle.Bold);
            }
        }

        /// <summary>
        /// Builds a ClearType font from a LogFont. The switch matches whole values only, so a
        /// combined style such as Bold | Italic matches no case and gives a plain font. Height is
        /// twice emSize, so 9 gives 18, and the face name is null-terminated for the native
        /// structure.
        /// </summary>
        private Font CreateClearTypeFont(string name, int emSize, FontStyle style)
        {
            LogFont lf = new LogFont();

            lf.Escapement = 0;
            lf.Weight = LogFontWeight.Normal;
            lf.StrikeOut = 0;
            lf.Underline = 0;

            switch (style)
            {
                case FontStyle.Bold:
                    lf.Weight = LogFontWeight.Bold;
                    break;

                case FontStyle.Italic:
                    lf.Italic = 1;
                    break;

                case FontStyle.Underline:
                    lf.Underline = 1;
                    break;

                case FontStyle.Strikeout:
                    lf.StrikeOut = 1;
                    break;
            }

            lf.Quality = LogFontQuality.ClearType;

            lf.FaceName = name + "\0";
            lf.Height = emSize * 2;
            lf.PitchAndFamily = LogFontPitchAndFamily.Default;

            return Font.FromLogFont(lf);

        }


    }
}
