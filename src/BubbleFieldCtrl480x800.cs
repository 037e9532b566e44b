/*
 * Runs a bubble-tapping game on a Panel: it lays out a staggered grid of bubbles, hides each
 * bubble the user taps, and shows hidden bubbles again after a delay. Everything is drawn into an
 * off-screen buffer held by screenRenderInfo and then copied to the control, either whole or by
 * rectangle. timer1 ticks every second: it checks the game clock, brings back bubbles that have
 * been hidden longer than T1, redraws the 55-pixel top bar and pushes the buffer to the screen.
 * timer2 ticks every ten seconds and changes which news message the bar shows and in what color.
 * OnMouseDown hit-tests the bubbles and repaints only what changed. Layout and fonts follow
 * Options.Instance.ScreenResolution, and EmitGameOver and Reset switch between the game-over
 * screen and a fresh round.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Media;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace ZalraTia
{
   /// <summary>
   /// Summary description for BubbleFieldCtrl480x800.
   /// </summary>
   public class BubbleFieldCtrl480x800 : Panel
   {
      /// <summary>
      /// CreateFonts creates these fonts once, according to the screen resolution, and Dispose
      /// releases them. The 320x480 branch leaves the t12 and t11 fonts null, which is why Dispose
      /// checks each font for null.
      /// </summary>
      private Font font_t12r;
      private Font font_t12b;

      private Font font_t11r;
      private Font font_t11b;

      private Font font_t10r;
      private Font font_t10b;

      private Font font_t9r;
      private Font font_t9b;

      private Font font_t8r;
      private Font font_t8b;

      private Font font_t7r;
      private Font font_t7b;

      private Font font_t6r;
      private Font font_t6b;

      /// <summary>
      /// Off-screen buffer. The constructor sizes it to the primary screen and OnResize rebuilds it
      /// at the control's size. Every Draw* method targets it, and UpdateScreen, UpdateRectangle
      /// and OnPaint copy it out to the control.
      /// </summary>
      protected ScreenRenderInfo screenRenderInfo;

      /// <summary>
      /// A 55-pixel-high copy of the background's top strip with bar.png drawn over it, built by
      /// RenderBackground. RenderBar blits it first so its text is always drawn over a clean bar.
      /// </summary>
      protected Bitmap barBitmap;
      protected AnimationEngine ai;
      private SoundPlayer player;
      private SoundPlayer player2;

      /// <summary>
      /// Recounted on every timer1 tick as the number of visible bubbles and reduced by one on each
      /// hit. The bar shows it as the bubbles left or visible.
      /// </summary>
      public int MaxBubblesOnLevel;
      /// <summary>
      /// CurrentVisible goes down by one on each hit; Reset sets it and the counters below it back
      /// to zero.
      /// </summary>
      public int CurrentVisible;
      public int Hits;
      public int Misses;
      public int Total;
      public int Score;

      /// <summary>
      /// Index into News.Instance.Messages. timer2 advances it and wraps it to 0 when it reaches
      /// the message count.
      /// </summary>
      private int hIndex = 0;

      /// <summary>
      /// Set by EmitGameOver and cleared by Reset. While it is true, taps are ignored and Render
      /// draws the game-over text in place of the bubbles and bar.
      /// </summary>
      private bool gameOver = false;

      public event EventHandler GameOver;

      /// <summary>
      /// The steps run in a fixed order. The flag is set first so that Render takes the game-over
      /// branch. The timers stop so that no later tick draws over that screen. Render fills the
      /// buffer, Invalidate lets OnPaint copy it to the control, and only then is the GameOver
      /// event raised.
      /// </summary>
      private void EmitGameOver()
      {
         gameOver = true;
         Stop();
         Render();
         Invalidate();
         if (GameOver != null)
         {
            GameOver(this, new EventArgs());
         }
      }

      /// <summary>
      /// Milliseconds a hidden bubble must wait, counted from its Created time, before timer1 may
      /// show it again. It starts at 2000 and Reset sets it to 10000.
      /// </summary>
      public int T1 = 2000;
      public int T2 = 4000;
      public int Level = 1;
      public int BubblesToApear = 1;

      /// <summary>
      /// Length of a round in minutes, drawn at random by the constructor. The round ends once
      /// start plus gameTime has passed. Reset does not draw a new value, so every round of one
      /// control instance lasts the same time.
      /// </summary>
      private int gameTime = 2;
      /// <summary>
      /// X position of the news line in the bar.
      /// </summary>
      private int hOffset = 10;
      /// <summary>
      /// Origin of the game clock, set when the control is built and again by Reset. timer1_Tick
      /// and RenderBar both measure the remaining time from it.
      /// </summary>
      private DateTime start = DateTime.Now;

      protected System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer();
      protected System.Windows.Forms.Timer timer2 = new System.Windows.Forms.Timer();

      DateTime lastUpdate = DateTime.Now;
      /// <summary>
      /// Color of the news text. It begins as Wheat and is replaced by a random entry of
      /// AdvertisementColors on each timer2 tick.
      /// </summary>
      private Color advertisementColor = Color.Wheat;

      protected Color[] AdvertisementColors = new Color[] {
            Color.Red,
            Color.OrangeRed,
            Color.Orange,
            Color.Gold,
            Color.Yellow,
            Color.YellowGreen,
            Color.Chartreuse,
            Color.DeepSkyBlue,
            Color.DarkOrchid,
            Color.White
      };

      /// <summary>
      /// Rebuilt by SetUpBubbles. Each bubble's IsVisible and Created values decide when timer1
      /// shows it again.
      /// </summary>
      public List<Bubble> Bubbles = new List<Bubble>();

      /// <summary>
      /// Default grid size. OnResize recomputes these fields from the control size; it writes them
      /// directly, not through the Rows and Columns setters, and then calls SetUpBubbles once
      /// itself.
      /// </summary>
      protected int rows = 13;
      protected int columns = 6;

      /// <summary>
      /// CreateFonts and SetUpBubbles both read Options.Instance.ScreenResolution, so it must be
      /// set before the control is built. Both timers are created disabled, and nothing animates
      /// until Start is called.
      /// </summary>
      public BubbleFieldCtrl480x800()
      {
         Random r = new Random();
         // Random.Next excludes its upper bound, so a round lasts 1 to 4 minutes.
         gameTime = r.Next(1, 5);

         CreateFonts();
         SetUpBubbles();
         SetUpPlayers();
         ai = new AnimationEngine();

         timer1.Interval = 1000;
         timer1.Tick += new EventHandler(timer1_Tick);
         timer1.Enabled = false;

         timer2.Interval = 10000;
         timer2.Tick += new EventHandler(timer2_Tick);
         timer2.Enabled = false;

         // The first buffer matches the primary screen. OnResize later replaces it with one sized
         // to the control.
         Size res = Screen.PrimaryScreen.Bounds.Size;
         screenRenderInfo = new ScreenRenderInfo(res.Width, res.Height);

         barBitmap = new Bitmap(res.Width, 55, PixelFormat.Format32bppRgb);
         ai.Start();

      }

      /// <summary>
      /// Runs every ten seconds. With three messages, hIndex steps 0, 1, 2, 0. With no messages the
      /// index is held at 0, and RenderBar checks the count before it reads a message.
      /// </summary>
      private void timer2_Tick(object sender, EventArgs e)
      {
         Random rnd = new Random();

         hIndex++;
         if (hIndex >= News.Instance.Messages.Count)
         {
            hIndex = 0;
         }

         // Next(0, Length) can return any of the ten colors, including the one already in use.
         advertisementColor = AdvertisementColors[rnd.Next(0, AdvertisementColors.Length)];
      }

      /// <summary>
      /// Runs once a second. The whole body sits in a catch-all, so any exception simply skips that
      /// tick.
      /// </summary>
      private void timer1_Tick(object sender, EventArgs e)
      {
         try
         {
            Rectangle r = Screen.PrimaryScreen.Bounds;
            // When the primary screen is wider than it is tall and its height is 480 pixels, the
            // tick asks the system for Angle0 orientation. If that request fails, the failure is
            // ignored.
            if (r.Width > r.Height)
            {
               if (r.Height == 480)
               {
                  try
                  {
                     SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;
                  }
                  catch (Exception)
                  {
                  }
               }
            }

            // Remaining time: with gameTime 3 and start at 10:00:00 the round ends at 10:03:00.
            // Once the remainder is zero or less, the game-over sequence runs and the tick returns
            // before any bubble is touched.
            TimeSpan ts = start.AddMinutes(gameTime) - DateTime.Now;
            if (ts.Ticks <= 0)
            {
               EmitGameOver();
               return;
            }
            Random rnd = new Random();

            List<Bubble> lstLimBubbles = new List<Bubble>();

            for (int i = 0; i < Bubbles.Count; i++)
            {

               // A bubble qualifies only if it is hidden and has been hidden for longer than T1.
               // With T1 at 10000, a bubble tapped at 10:00:00 can come back on the first tick
               // after 10:00:10.
               if (Bubbles[i].IsVisible == false && DateTime.Now - Bubbles[i].Created > TimeSpan.FromMilliseconds(T1))
               {
                  lstLimBubbles.Add(Bubbles[i]);
               }

            }
            if (lstLimBubbles.Count > 0)
            {

               // The appear sound plays once per tick whenever any bubble qualifies, not once for
               // each bubble.
               if (Options.Instance.PlaySoundWhenBubbleAppears == true)
                  player2.Play();


               // Up to 20 qualifying bubbles are revealed per tick. Each one is picked at random
               // and removed from the candidate list, so none is picked twice; when fewer remain,
               // the extra passes do nothing.
               for (int c = 0; c < 20; c++)
               {
                  if (lstLimBubbles.Count > 0)
                  {
                     Bubble b = lstLimBubbles[rnd.Next(0, lstLimBubbles.Count)];
                     lstLimBubbles.Remove(b);

                     // Each revealed bubble gets a new random color from the seven BubbleColor
                     // values 0 to 6. Its pressed overlay names are cleared and its Created time
                     // restarts.
                     b.BubbleColor = (BubbleColor)rnd.Next(0, 7);

                     b.ImageNames.Clear();
                     b.IsVisible = true;
                     b.Created = DateTime.Now;

                     // Draws only into the buffer. The screen is updated once, by UpdateScreen at
                     // the end of the tick.
                     RenderBubble(b);
                  }
               }

            }

            // Recounts from the list, so any drift from the per-hit decrements is corrected every
            // second.
            MaxBubblesOnLevel = 0;
            for (int i = 0; i < Bubbles.Count; i++)
            {
               if (Bubbles[i].IsVisible == true)
                  MaxBubblesOnLevel++;
            }
            RenderBar();
            UpdateScreen();


         }
         catch
         { }
      }
      /// <summary>
      /// Enables both timers. The first timer1 tick comes about a second later.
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
      /// Restarts the round from now and keeps the same gameTime. T1 becomes 10000, so tapped
      /// bubbles stay hidden for ten seconds. gameOver is cleared before Render runs, so Render
      /// draws the bubbles and bar and not the game-over text. The grid is rebuilt with every
      /// bubble visible and new colors.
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
         Render();
         UpdateScreen();
         Start();
      }

      /// <summary>
      /// Removes the pressed-image names from every bubble and redraws the whole frame. It does not
      /// change whether any bubble is visible.
      /// </summary>
      public void CleanPaint()
      {
         for (int i = 0; i < Bubbles.Count; i++)
         {
            Bubbles[i].ImageNames.Clear();
         }
         Render();
         UpdateScreen();
      }

      #region TWinAPI

      /// <summary>
      /// Releases the timers, sound players, buffer, bar bitmap and fonts. Fonts are checked for
      /// null because the 320x480 setup leaves some of them unset.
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
         foreach (Font f in new[] { font_t12r, font_t12b, font_t11r, font_t11b, font_t10r, font_t10b, font_t9r, font_t9b, font_t8r, font_t8b, font_t7r, font_t7b, font_t6r, font_t6b })
            if (f != null)
               f.Dispose();

      }

      protected override void OnMouseDown(MouseEventArgs e)
      {
         try
         {
            base.OnMouseDown(e);

            if (gameOver == true)
               return;

            // Clips drawing to the area below the bar, so the large pressed image cannot paint
            // over the bar. With Bounds at (0,0,480,800), the offset gives (0,55,480,800) and the
            // intersection gives (0,55,480,745).
            Rectangle r = this.Bounds;
            r.Offset(0, 55);
            r.Intersect(Bounds);
            screenRenderInfo.ScrGraphics.SetClip(r);

            // The first bubble whose PtInRect accepts the tap point wins, and the break statements
            // ensure at most one bubble is handled per tap.
            foreach (Bubble b in this.Bubbles)
            {
               if (b.PtInRect(new Point(e.X, e.Y)))
               {
                  Hits++;
                  CurrentVisible--;
                  if (Options.Instance.PlaySoundWhenUserSquashesBubble == true)
                     player.Play();

                  try
                  {
                     // Setting Created to now starts the T1 wait that timer1 checks before showing
                     // the bubble again.
                     MaxBubblesOnLevel--;
                     b.IsVisible = false;
                     b.Created = DateTime.Now;


                     // The pressed image name is recorded in ImageNames. timer1 clears ImageNames
                     // when the bubble is shown again, and CleanPaint clears it too.
                     string imagename = b.GetPressedImageName();
                     b.ImageNames.Add(imagename);
                     // The 255x255 pressed image is centered on the bubble and moved 12 pixels
                     // down. A bubble at (100,148) is drawn from (-27,33). Only that rectangle and
                     // the bar are then copied to the screen.
                     DrawImage(imagename, b.Location.X - 127, b.Location.Y - 127 + 12, new Size(255, 255));
                     UpdateRectangle(new Rectangle(b.Location.X - 127, b.Location.Y - 127 + 12, 255, 255));
                     UpdateBar();
                     break;
                  }
                  catch (Exception)
                  {
                     break;
                  }
               }
            }
            // Restores the full-control clip that the other drawing methods expect.
            screenRenderInfo.ScrGraphics.SetClip(Bounds);

         }
         catch
         { }

      }
      #endregion

      public int Rows
      {
         get { return rows; }
         // Setting Rows rebuilds the grid at once but does not redraw it; Render must be called to
         // show it. The Columns setter below works the same way.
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
      /// Builds a staggered grid. In the 480-pixel-wide branch, even rows use x = 37 + 63j for j
      /// from 0 to columns-1, and odd rows use x = 3 + 63j for j from 1 to columns, so odd rows sit
      /// 29 pixels to the right. The y position is 36 + 56i for i from 1 to rows. Every row gets
      /// the same number of bubbles: rows 13 and columns 6 give 78. In the 320x480 branch, odd rows
      /// drop j = 0 and hold one bubble fewer. Any other resolution leaves the list empty.
      /// </summary>
      protected void SetUpBubbles()
      {
         Bubbles.Clear();
         Random r = new Random();
         switch (Options.Instance.ScreenResolution)
         {
            case ScreenResolution.n480x480:
            case ScreenResolution.n480x640:
            case ScreenResolution.n480x800: //480x800
               for (int i = 1; i < rows + 1; i++)
               {
                  for (int j = 0; j < columns + 1; j++)
                  {
                     if (i % 2 == 0)
                     {
                        if (j != columns)
                        {
                           // For example, i = 2 and j = 0 give (37,148), while i = 1 and j = 1
                           // give (66,92).
                           Bubble bubble = new Bubble(new Point(37 + 63 * j, 36 + 56 * i), (BubbleColor)r.Next(0, 7));
                           bubble.IsVisible = true;
                           Bubbles.Add(bubble);
                        }
                     }
                     else
                     {
                        if (j != 0)
                        {
                           Bubble bubble = new Bubble(new Point(3 + 63 * j, 36 + 56 * i), (BubbleColor)r.Next(0, 7));
                           bubble.IsVisible = true;
                           Bubbles.Add(bubble);
                        }
                     }
                  }
               }

               break;
            case ScreenResolution.n320x480:
               for (int i = 1; i < rows + 1; i++)
               {
                  for (int j = 0; j < columns; j++)
                  {
                     if (i % 2 == 0)
                     {
                        Bubble bubble = new Bubble(new Point(37 + 63 * j, 36 + 56 * i), (BubbleColor)r.Next(0, 7));
                        bubble.IsVisible = true;
                        Bubbles.Add(bubble);
                     }
                     else
                     {
                        if (j != 0)
                        {
                           Bubble bubble = new Bubble(new Point(3 + 63 * j, 36 + 56 * i), (BubbleColor)r.Next(0, 7));
                           bubble.IsVisible = true;
                           Bubbles.Add(bubble);
                        }
                     }
                  }
               }
               break;

         }

         // Every new bubble is visible, so the visible count starts equal to the list size.
         MaxBubblesOnLevel = Bubbles.Count;
      }
      /// <summary>
      /// Maps the color to an image file and draws that 85x85 image centered on Location (offset
      /// 42), then each name in ImageNames over it. A hidden bubble draws nothing, so the
      /// background shows through. Drawing errors are swallowed.
      /// </summary>
      protected void RenderBubble(Bubble b)
      {
         string name = "";

         switch (b.BubbleColor)
         {
            case BubbleColor.Blue:
               name = "btn_blue.png";
               break;
            case BubbleColor.Brown:
               name = "btn_brown.png";
               break;
            case BubbleColor.Green:
               name = "btn_green.png";
               break;
            case BubbleColor.Purple:
               name = "btn_purpple.png";
               break;
            case BubbleColor.Red:
               name = "btn_red.png";
               break;
            case BubbleColor.Turquoise:
               name = "btn_turquoise.png";
               break;
            case BubbleColor.Yellow:
               name = "btn_yellow.png";
               break;
            default:
               break;
         }

         try
         {

            if (b.IsVisible == true)
            {
               DrawImage(name, b.Location.X - 42, b.Location.Y - 42, new Size(85, 85));
               foreach (string bname in b.ImageNames)
               {
                  DrawImage(bname, b.Location.X - 42, b.Location.Y - 42, new Size(85, 85));
               }
            }
         }

         catch (Exception)
         {
         }
      }
      protected void RenderBubbles()
      {
         // Same clip as in OnMouseDown: the area below the 55-pixel bar. This keeps the top row of
         // bubbles from painting over the bar, and the full-control clip is restored afterward.
         Rectangle r = this.Bounds;
         r.Offset(0, 55);
         r.Intersect(Bounds);
         screenRenderInfo.ScrGraphics.Clip = new Region(r);

         for (int i = 0; i < Bubbles.Count; i++)
         {
            Bubble b = Bubbles[i];
            RenderBubble(b);
         }
         screenRenderInfo.ScrGraphics.Clip = new Region(Bounds);

      }
      /// <summary>
      /// Replaces the buffer and bar bitmap at the new size and derives the grid from it. At
      /// 480x800, rows = (800-55-50)/52 = 13 and columns = 480/65 = 7. The frame is rendered only
      /// into the buffer and is not pushed to the screen here.
      /// </summary>
      protected override void OnResize(EventArgs e)
      {
         if (screenRenderInfo != null)
         {
            screenRenderInfo.Dispose();
         }
         if (barBitmap != null)
         { barBitmap.Dispose(); }
         screenRenderInfo = new ScreenRenderInfo(this.Size.Width, this.Size.Height);
         barBitmap = new Bitmap(this.Size.Width, 55, PixelFormat.Format32bppRgb);
         rows = (this.Size.Height - 55 - 50) / (52);
         columns = (this.Size.Width) / (65);
         SetUpBubbles();
         Render();
      }

      /// <summary>
      /// The background comes first because it also rebuilds barBitmap, which RenderBar then blits.
      /// </summary>
      protected void Render()
      {

         RenderBackground();
         if (gameOver == false)
         {
            RenderBubbles();
            RenderBar();
         }
         else
         {
            RenderGameOverInfo();
         }
      }
      /// <summary>
      /// Scales bg2.png to the whole control. It then copies the buffer's top strip into the
      /// 55-pixel barBitmap, which keeps only the first 55 rows, and draws bar.png over that strip
      /// through a GDI device context. The order matters: the bar base must capture the fresh
      /// background. The hdc is released before the Graphics is disposed.
      /// </summary>
      protected void RenderBackground()
      {
         Stopwatch sw = new Stopwatch();
         sw.Start();

         DrawImage("bg2.png", 0, 0, new Size(this.Bounds.Width, this.Bounds.Height));
         Graphics g = Graphics.FromImage(barBitmap);
         g.DrawImage(screenRenderInfo.ScrBuffer, 0, 0);
         IntPtr hdc = g.GetHdc();

         ImageClass.DrawImage("bar.png", hdc, 0, 0, new Size(480, 55));

         g.ReleaseHdc(hdc);
         g.Dispose();

         sw.Stop();
         sw.Reset();
      }

      /// <summary>
      /// Redraws the bar into the buffer, then copies only the top 55-pixel strip to the screen.
      /// </summary>
      protected void UpdateBar()
      {
         RenderBar();
         UpdateRectangle(new Rectangle(0, 0, this.Bounds.Width, 55));
      }

      /// <summary>
      /// Draws the game-over screen. Each resolution branch stacks a title, the m1 paragraph, m2 in
      /// gold, m3, m4 in gold and a closing line at fixed y offsets. The six fonts created here are
      /// disposed at the end. The 320x480 branch makes its own 6-point fonts and disposes them
      /// inside the branch. An unlisted resolution draws nothing.
      /// </summary>
      protected void RenderGameOverInfo()
      {
         Font font_ver_r = CreateClearTypeFont("tahoma", 14, FontStyle.Regular);
         Font font_link_b = CreateClearTypeFont("tahoma", 15, FontStyle.Regular | FontStyle.Underline);
         Font font_support_b = CreateClearTypeFont("tahoma", 16, FontStyle.Bold);
         Font font_support_r = CreateClearTypeFont("tahoma", 14, FontStyle.Regular);
         Font font_emailLink = CreateClearTypeFont("tahoma", 15, FontStyle.Regular | FontStyle.Underline);
         Font font_email = CreateClearTypeFont("tahoma", 14, FontStyle.Regular);

         string m1 = "Are there any features you would like to have? We appreciate your feedback. Let us know your opinion, send your suggestions and support questions:";
         string m2 = "http://zalratia.com/support";
         string m3 = "For support email us at:";
         string m4 = "support@zalratia.com";

         Rectangle r;
         StringFormat sf;

         switch (Options.Instance.ScreenResolution)
         {
            case ScreenResolution.n480x800:
               r = new Rectangle(30, 10, 420, 48);
               sf = new StringFormat();
               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags |= StringFormatFlags.NoWrap;
               this.DrawText("Paint Relax Lite 1.1", font_t12r, Color.White, r, sf);

               sf = new StringFormat();
               sf.LineAlignment = StringAlignment.Near;
               sf.Alignment = StringAlignment.Near;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               // Layout for 480x800: the paragraph at y 150 with height 160, then m2 at 330, m3 at
               // 380, m4 at 430 and the closing line at 500. Inflate(-15,0) narrows each box by 15
               // pixels on each side.
               r = new Rectangle(Bounds.X, Bounds.Y + 100 + 50, Bounds.Width, 160);
               r.Inflate(-15, 0);
               DrawText(m1, font_support_r, Color.White, r, sf);

               // The StringFormat object is reused and changed in place, so these settings carry
               // over to m2. m3 gets a fresh object to return to near alignment with no wrapping.
               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               r = new Rectangle(Bounds.X, Bounds.Y + 100 + 50 + 160 + 20, Bounds.Width, 30);
               r.Inflate(-15, 0);
               DrawText(m2, font_link_b, Color.Gold, r, sf);

               sf = new StringFormat();
               sf.LineAlignment = StringAlignment.Near;
               sf.Alignment = StringAlignment.Near;
               sf.FormatFlags |= StringFormatFlags.NoWrap;
               r = new Rectangle(Bounds.X, Bounds.Y + 100 + 50 + 160 + 20 + 30 + 20, Bounds.Width, 30);
               r.Inflate(-15, 0);
               DrawText(m3, font_email, Color.White, r, sf);

               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               r = new Rectangle(Bounds.X, Bounds.Y + 100 + 50 + 160 + 20 + 30 + 20 + 30 + 20, Bounds.Width, 30);
               r.Inflate(-15, 0);
               DrawText(m4, font_emailLink, Color.Gold, r, sf);

               r = new Rectangle(Bounds.X, Bounds.Y + 500, Bounds.Width, 40);
               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               DrawText("Thanks for playing", font_t12r, Color.White, r, sf);
               break;
            case ScreenResolution.n480x640:

               r = new Rectangle(30, 10, 420, 48);
               sf = new StringFormat();
               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags |= StringFormatFlags.NoWrap;
               this.DrawText("Paint Relax Lite 1.1", font_t12r, Color.White, r, sf);

               sf = new StringFormat();
               sf.LineAlignment = StringAlignment.Near;
               sf.Alignment = StringAlignment.Near;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               // Layout for 480x640: y 120, 300, 350, 400, then the closing line at 450.
               r = new Rectangle(Bounds.X, Bounds.Y + 70 + 50, Bounds.Width, 160);
               r.Inflate(-15, 0);
               DrawText(m1, font_support_r, Color.White, r, sf);

               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               r = new Rectangle(Bounds.X, Bounds.Y + 70 + 50 + 160 + 20, Bounds.Width, 30);
               r.Inflate(-15, 0);
               DrawText(m2, font_link_b, Color.Gold, r, sf);

               sf = new StringFormat();
               sf.LineAlignment = StringAlignment.Near;
               sf.Alignment = StringAlignment.Near;
               sf.FormatFlags |= StringFormatFlags.NoWrap;
               r = new Rectangle(Bounds.X, Bounds.Y + 70 + 50 + 160 + 20 + 30 + 20, Bounds.Width, 30);
               r.Inflate(-15, 0);
               DrawText(m3, font_email, Color.White, r, sf);

               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               r = new Rectangle(Bounds.X, Bounds.Y + 70 + 50 + 160 + 20 + 30 + 20 + 30 + 20, Bounds.Width, 30);
               r.Inflate(-15, 0);
               DrawText(m4, font_emailLink, Color.Gold, r, sf);

               r = new Rectangle(Bounds.X, Bounds.Y + 450, Bounds.Width, 40);
               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               DrawText("Thanks for playing", font_t12r, Color.White, r, sf);
               break;
            case ScreenResolution.n480x480:
               r = new Rectangle(0, 5, 475, 48);
               sf = new StringFormat();
               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags |= StringFormatFlags.NoWrap;
               this.DrawText("Paint Relax Lite 1.1", font_t10r, Color.White, r, sf);

               sf = new StringFormat();
               sf.LineAlignment = StringAlignment.Near;
               sf.Alignment = StringAlignment.Near;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               // Layout for 480x480: the paragraph gets only 60 pixels at y 50, then y 150, 190,
               // 230, and the closing line at 350.
               r = new Rectangle(Bounds.X, Bounds.Y + 50, Bounds.Width, 60);
               r.Inflate(-15, 0);
               DrawText(m1, font_support_r, Color.White, r, sf);

               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               r = new Rectangle(Bounds.X, Bounds.Y + 50 + 100, Bounds.Width, 40);
               r.Inflate(-15, 0);
               DrawText(m2, font_link_b, Color.Gold, r, sf);

               sf = new StringFormat();
               sf.LineAlignment = StringAlignment.Near;
               sf.Alignment = StringAlignment.Near;
               sf.FormatFlags |= StringFormatFlags.NoWrap;
               r = new Rectangle(Bounds.X, Bounds.Y + 50 + 100 + 40, Bounds.Width, 40);
               r.Inflate(-15, 0);
               DrawText(m3, font_email, Color.White, r, sf);

               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               r = new Rectangle(Bounds.X, Bounds.Y + 50 + 100 + 40 + 40, Bounds.Width, 40);
               r.Inflate(-15, 0);
               DrawText(m4, font_emailLink, Color.Gold, r, sf);

               r = new Rectangle(Bounds.X, Bounds.Y + 350, Bounds.Width, 40);
               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               DrawText("Thanks for playing", font_t10r, Color.White, r, sf);
               break;
            case ScreenResolution.n320x480:
               Font font_link_b1 = new Font("tahoma", 6, FontStyle.Underline);
               Font font_support_b1 = new Font("tahoma", 6, FontStyle.Regular);
               Font font_support_r1 = new Font("tahoma", 6, FontStyle.Regular);
               Font font_emailLink1 = new Font("tahoma", 6, FontStyle.Underline);
               Font font_support_r11 = new Font("tahoma", 6, FontStyle.Regular);

               r = new Rectangle(0, 5, 320, 48);
               sf = new StringFormat();
               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags |= StringFormatFlags.NoWrap;
               this.DrawText("Paint Relax Lite 1.1", font_t10r, Color.White, r, sf);

               sf = new StringFormat();
               sf.LineAlignment = StringAlignment.Near;
               sf.Alignment = StringAlignment.Near;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               // Layout for 320x480 uses the same positions as 480x480 except that m2 sits at y
               // 140 and the later lines move to 180 and 220.
               r = new Rectangle(Bounds.X, Bounds.Y + 50, Bounds.Width, 60);
               r.Inflate(-15, 0);
               DrawText(m1, font_support_r11, Color.White, r, sf);

               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               r = new Rectangle(Bounds.X, Bounds.Y + 50 + 90, Bounds.Width, 20);
               r.Inflate(-15, 0);
               DrawText(m2, font_link_b1, Color.Gold, r, sf);

               sf = new StringFormat();
               sf.LineAlignment = StringAlignment.Near;
               sf.Alignment = StringAlignment.Near;
               sf.FormatFlags |= StringFormatFlags.NoWrap;
               r = new Rectangle(Bounds.X, Bounds.Y + 50 + 90 + 40, Bounds.Width, 20);
               r.Inflate(-15, 0);
               DrawText(m3, font_support_b1, Color.White, r, sf);

               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               r = new Rectangle(Bounds.X, Bounds.Y + 50 + 90 + 40 + 40, Bounds.Width, 30);
               r.Inflate(-15, 0);
               DrawText(m4, font_emailLink1, Color.Gold, r, sf);

               r = new Rectangle(Bounds.X, Bounds.Y + 350, Bounds.Width, 40);
               sf.LineAlignment = StringAlignment.Center;
               sf.Alignment = StringAlignment.Center;
               sf.FormatFlags &= ~StringFormatFlags.NoWrap;
               DrawText("Thanks for playing", font_t10r, Color.White, r, sf);
               foreach (Font f in new[] { font_link_b1, font_support_b1, font_support_r1, font_emailLink1, font_support_r11 })
                  f.Dispose();
               break;
            default:
               break;
         }
         foreach (Font f in new[] { font_ver_r, font_link_b, font_support_b, font_support_r, font_emailLink, font_email })
            f.Dispose();
      }

      /// <summary>
      /// Clips to the top 55-pixel strip and blits barBitmap to erase the previous text, then draws
      /// the labels and values. Hits is zero-padded to 7 digits here, so 42 becomes "0000042", and
      /// to 5 digits in the 320x480 branch. Remaining time prints as hours, minutes and seconds, so
      /// 2 minutes 5 seconds left shows "00:02:05", and it shows all zeros once time has run out.
      /// The clip is restored to Bounds at the end.
      /// </summary>
      protected void RenderBar()
      {
         Stopwatch sw = new Stopwatch();
         sw.Start();

         Rectangle newR;

         TimeSpan ts = start.AddMinutes(gameTime) - DateTime.Now;
         switch (Options.Instance.ScreenResolution)
         {
            case ScreenResolution.n480x480:
            case ScreenResolution.n480x640:
            case ScreenResolution.n480x800:
               newR = new Rectangle(0, 0, this.Bounds.Width, 55);
               screenRenderInfo.ScrGraphics.SetClip(newR);
               screenRenderInfo.ScrGraphics.DrawImage(barBitmap, 0, 0);

               this.DrawText("Hits:", font_t8r, Color.Wheat, 10, 5);
               this.DrawText(Hits.ToString("D7"), font_t8r, Color.White, 55, 5);

               this.DrawText("Bubbles left: ", font_t8r, Color.Wheat, 145, 5);
               this.DrawText(MaxBubblesOnLevel.ToString(), font_t8r, Color.White, 245, 5);

               this.DrawText("Time left: ", font_t8r, Color.Wheat, 320, 5);

               if (ts.Ticks > 0)
               {
                  this.DrawText(string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds),
                        font_t8r, Color.White, 400, 5);
               }
               else
               {
                  this.DrawText("00:00:00",
                     font_t8r, Color.White, 400, 5);
               }

               // The news line is drawn only when messages exist, so hIndex is never used on an
               // empty list.
               if (News.Instance.Messages.Count > 0)
               {
                  this.DrawText(News.Instance.Messages[hIndex], font_t8r, advertisementColor, hOffset, 28);
               }

               screenRenderInfo.ScrGraphics.SetClip(Bounds);
               break;
            case ScreenResolution.n320x480:
               newR = new Rectangle(0, 0, this.Bounds.Width, 55);
               screenRenderInfo.ScrGraphics.SetClip(newR);
               screenRenderInfo.ScrGraphics.DrawImage(barBitmap, 0, 0);
               this.DrawText("Hits:", font_t8r, Color.Wheat, 10, 5);
               this.DrawText(Hits.ToString("D5"), font_t8r, Color.White, 50, 5);

               this.DrawText("Visible:", font_t8r, Color.Wheat, 105, 5);
               this.DrawText(MaxBubblesOnLevel.ToString(), font_t8r, Color.White, 160, 5);

               this.DrawText("Left:", font_t8r, Color.Wheat, 185, 5);

               if (ts.Ticks > 0)
               {
                  this.DrawText(string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds),
                        font_t8r, Color.White, 250, 5);
               }
               else
               {
                  this.DrawText("00:00:00",
                     font_t8r, Color.White, 250, 5);
               }

               if (News.Instance.Messages.Count > 0)
               {
                  this.DrawText(News.Instance.Messages[hIndex], font_t8r, advertisementColor, hOffset, 28);
               }

               screenRenderInfo.ScrGraphics.SetClip(Bounds);
               break;
            default:
               break;
         }

         sw.Stop();
         sw.Reset();
      }

      /// <summary>
      /// Left empty so the background is not erased before OnPaint covers the control with the
      /// buffer.
      /// </summary>
      protected override void OnPaintBackground(PaintEventArgs e)
      {
      }
      /// <summary>
      /// Copies the buffer to the control; if there is no buffer it fills the control with
      /// BackColor. Any exception is swallowed.
      /// </summary>
      protected override void OnPaint(PaintEventArgs e)
      {
         try
         {
            if (screenRenderInfo.ScrBuffer != null)
            {
               Stopwatch sw = new Stopwatch();
               sw.Start();
               e.Graphics.DrawImage(screenRenderInfo.ScrBuffer, 0, 0);
               sw.Stop();
               sw.Reset();
            }
            else
            {
               e.Graphics.Clear(this.BackColor);
            }
         }
         catch
         {
         }
      }

      /// <summary>
      /// Does the same work as OnPaint, but draws at once through CreateGraphics instead of waiting
      /// for a paint message. The per-second tick and Reset both use it.
      /// </summary>
      public virtual void UpdateScreen()
      {
         try
         {
            if (screenRenderInfo.ScrBuffer != null)
            {
               Stopwatch sw = new Stopwatch();
               sw.Start();
               Graphics g = this.CreateGraphics();

               g.DrawImage(screenRenderInfo.ScrBuffer, 0, 0);
               g.Dispose();
               sw.Stop();
               sw.Reset();
            }
            else
            {
               Graphics g = this.CreateGraphics();
               g.Clear(this.BackColor);
               g.Dispose();
            }
         }
         catch
         {
         }
      }

      /// <summary>
      /// Copies only rectangle r from the buffer to the same place on the control; the source and
      /// destination match, so nothing is scaled. Exceptions reach the caller, and the call in
      /// OnMouseDown sits inside that method's try.
      /// </summary>
      public virtual void UpdateRectangle(Rectangle r)
      {
         Stopwatch sw = new Stopwatch();
         sw.Start();

         Graphics g = this.CreateGraphics();
         g.DrawImage(screenRenderInfo.ScrBuffer, r, r, GraphicsUnit.Pixel);
         g.Dispose();
         sw.Stop();
         sw.Reset();

      }

      /// <summary>
      /// Passes the buffer's device context to ImageClass.DrawImage, so images land in the buffer
      /// and not on the screen.
      /// </summary>
      public void DrawImage(string imageName, int x, int y, Size sz)
      {
         ImageClass.DrawImage(imageName, screenRenderInfo.ScrHdc, x, y, sz);
      }

      /// <summary>
      /// Null or empty text is skipped. The text is drawn with its top-left corner at (x,y), using
      /// a brush that is disposed after each call, and errors are swallowed.
      /// </summary>
      public void DrawText(string str, Font font, Color clr, int x, int y)
      {

         try
         {
            if (!string.IsNullOrEmpty(str))
            {

               SizeF f = screenRenderInfo.ScrGraphics.MeasureString(str, font);
               Rectangle r = new Rectangle(x, y, (int)f.Width, (int)f.Height);
               using (var brush = new SolidBrush(clr))
                  screenRenderInfo.ScrGraphics.DrawString(str, font, brush, r.X, r.Y);

            }

         }
         catch { }

      }

      /// <summary>
      /// Overload that wraps and aligns the text inside r according to sf; the game-over screen
      /// relies on it.
      /// </summary>
      public void DrawText(string str, Font font, Color clr, Rectangle r, StringFormat sf)
      {
         try
         {
            if (!string.IsNullOrEmpty(str))
            {

               using (var brush = new SolidBrush(clr))
                  screenRenderInfo.ScrGraphics.DrawString(str, font, brush, r, sf);

            }
         }
         catch { }
      }

      /// <summary>
      /// Overload that anchors the text at a point, with the alignment in sf applied relative to
      /// that point.
      /// </summary>
      public void DrawText(string str, Font font, Color clr, int x, int y, StringFormat sf)
      {
         try
         {
            if (!string.IsNullOrEmpty(str))
            {

               using (var brush = new SolidBrush(clr))
                  screenRenderInfo.ScrGraphics.DrawString(str, font, brush, x, y, sf);

            }
         }
         catch { }
      }

      /// <summary>
      /// Loads the drip and bounce WAV files from the assembly's embedded resources. player plays
      /// when a bubble is squashed, and player2 plays when bubbles appear.
      /// </summary>
      private void SetUpPlayers()
      {
         string path = "PaintBubblesRelax.drip.wav";
         Stream s1 = Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
         player = new SoundPlayer(s1);

         path = "PaintBubblesRelax.bounce.wav";
         Stream s2 = Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
         player2 = new SoundPlayer(s2);
      }
      /// <summary>
      /// For the 480-wide resolutions, fonts are pixel-sized at twice the given number: font_t8r
      /// uses 10, which becomes a 20-pixel font. For 320x480 they are point-sized from 8 down to 4,
      /// and the t12 and t11 fonts stay null. Any other resolution leaves every font null.
      /// </summary>
      private void CreateFonts()
      {
         switch (Options.Instance.ScreenResolution)
         {
            case ScreenResolution.n480x480:
            case ScreenResolution.n480x640:
            case ScreenResolution.n480x800:
               font_t12r = CreateClearTypeFont("tahoma", 20, FontStyle.Regular);
               font_t12b = CreateClearTypeFont("tahoma", 20, FontStyle.Bold);

               font_t11r = CreateClearTypeFont("tahoma", 18, FontStyle.Regular);
               font_t11b = CreateClearTypeFont("tahoma", 18, FontStyle.Bold);

               font_t10r = CreateClearTypeFont("tahoma", 16, FontStyle.Regular);
               font_t10b = CreateClearTypeFont("tahoma", 16, FontStyle.Bold);

               font_t9r = CreateClearTypeFont("tahoma", 14, FontStyle.Regular);
               font_t9b = CreateClearTypeFont("tahoma", 14, FontStyle.Bold);

               font_t8r = CreateClearTypeFont("tahoma", 10, FontStyle.Regular);
               font_t8b = CreateClearTypeFont("tahoma", 10, FontStyle.Bold);

               font_t7r = CreateClearTypeFont("tahoma", 9, FontStyle.Regular);
               font_t7b = CreateClearTypeFont("tahoma", 9, FontStyle.Bold);

               font_t6r = CreateClearTypeFont("tahoma", 8, FontStyle.Regular);
               font_t6b = CreateClearTypeFont("tahoma", 8, FontStyle.Bold);
               break;
            case ScreenResolution.n320x480:
               font_t10r = new Font("tahoma", 8);
               font_t10b = new Font("tahoma", 8, FontStyle.Bold);

               font_t9r = new Font("tahoma", 7);
               font_t9b = new Font("tahoma", 7, FontStyle.Bold);

               font_t8r = new Font("tahoma", 6);
               font_t8b = new Font("tahoma", 6, FontStyle.Bold);

               font_t7r = new Font("tahoma", 5);
               font_t7b = new Font("tahoma", 5, FontStyle.Bold);

               font_t6r = new Font("tahoma", 4);
               font_t6b = new Font("tahoma", 4, FontStyle.Bold);
               break;
            default:
               break;
         }

      }

      /// <summary>
      /// FontStyle.Regular is 0, so Regular | Underline equals Underline and matches that case. A
      /// combination such as Bold | Italic matches no case of the switch.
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
         lf.FaceName = (name + "\0");
         // The returned Font takes its size from lf.Height in pixels, so emSize 14 gives a
         // 28-pixel font.
         lf.Height = emSize * 2;
         lf.PitchAndFamily = LogFontPitchAndFamily.Default;
         return new Font(name, lf.Height, style, GraphicsUnit.Pixel);
      }

   }
}
