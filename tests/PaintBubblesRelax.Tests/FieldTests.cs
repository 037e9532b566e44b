/*
 * Drives both playing fields through reflection, reaching their private fields, their protected
 * OnMouseDown and their timer handlers by name. Each test can then tap and tick a field without
 * showing a window or running a timer. NewField writes the shared Options resolution before it
 * builds a field, then sizes the field. The tests read counters such as Hits and MaxBubblesOnLevel
 * and the pixels of the off-screen buffer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZalraTia;

// The fields read the one Options.Instance, so tests that set its resolution run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PaintBubblesRelax.Tests
{
    /// <summary>
    /// The jobs of both playing fields, each field laid out at its own size as Program does.
    /// </summary>
    public class FieldTests
    {
        /// <summary>
        /// Instance members of any visibility, since most members the helpers reach are private or
        /// protected.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        static Panel NewField(string size)
        {
            Panel field;
            if (size == "240x320")
            {
                // The resolution is set before the constructor runs, so the field built next reads
                // the matching value.
                Options.Instance.ScreenResolution = ScreenResolution.n240x320;
                field = new BubbleFieldCtrl240x320();
                // The grid test expects its rows and columns from the size set here.
                field.Size = new Size(240, 320);
            }
            else
            {
                Options.Instance.ScreenResolution = ScreenResolution.n480x800;
                field = new BubbleFieldCtrl480x800();
                field.Size = new Size(480, 800);
            }
            return field;
        }

        static T Get<T>(object o, string name)
        {
            // GetField returns null for a name that isn't there, so a misspelt name fails with a
            // NullReferenceException, and a wrong T fails at the cast.
            return (T)o.GetType().GetField(name, Any).GetValue(o);
        }

        static void Set(object o, string name, object value)
        {
            o.GetType().GetField(name, Any).SetValue(o, value);
        }

        static void Call(object o, string name, params object[] args)
        {
            // Invoke wraps any exception the called method throws in a TargetInvocationException.
            o.GetType().GetMethod(name, Any).Invoke(o, args);
        }

        static void Tap(Panel field, Point pt)
        {
            // Left button, one click, at pt, with a wheel delta of 0.
            Call(field, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0));
        }

        static void Tick(Panel field)
        {
            // The handler is called directly with a null sender, so no timer has to run.
            Call(field, "timer1_Tick", null, EventArgs.Empty);
        }

        /// <summary>
        /// The small field expects 10 by 7, which is 70 bubbles; the large one expects 13 by 7,
        /// which is 91. Every bubble is visible and counted in MaxBubblesOnLevel.
        /// </summary>
        [Theory]
        [InlineData("240x320", 10, 7)]
        [InlineData("480x800", 13, 7)]
        public void ResizeLaysOutTheGridForTheFieldSize(string size, int rows, int columns)
        {
            using (Panel field = NewField(size))
            {
                var bubbles = Get<List<Bubble>>(field, "Bubbles");
                Assert.Equal(rows, Get<int>(field, "rows"));
                Assert.Equal(columns, Get<int>(field, "columns"));
                Assert.Equal(rows * columns, bubbles.Count);
                Assert.All(bubbles, b => Assert.True(b.IsVisible));
                Assert.Equal(rows * columns, Get<int>(field, "MaxBubblesOnLevel"));
            }
        }

        [Theory]
        [InlineData("240x320")]
        [InlineData("480x800")]
        public void TapOnABubbleCountsOneHitAndHidesIt(string size)
        {
            using (Panel field = NewField(size))
            {
                Bubble b = Get<List<Bubble>>(field, "Bubbles")[0];
                int before = Get<int>(field, "MaxBubblesOnLevel");

                // The second tap must not count: the first hides the bubble, and a hidden bubble
                // fails PtInRect, so Hits stays 1.
                Tap(field, b.Location);
                Tap(field, b.Location);

                Assert.Equal(1, Get<int>(field, "Hits"));
                Assert.False(b.IsVisible);
                Assert.Contains(b.GetPressedImageName(), b.ImageNames);
                // Each hit lowers MaxBubblesOnLevel by one.
                Assert.Equal(before - 1, Get<int>(field, "MaxBubblesOnLevel"));
            }
        }

        /// <summary>
        /// Of 30 bubbles hidden for an hour, one tick is expected to bring back exactly 5 on the
        /// small field and 20 on the large one.
        /// </summary>
        [Theory]
        [InlineData("240x320", 5)]
        [InlineData("480x800", 20)]
        public void TickBringsBackBubblesHiddenLongerThanT1(string size, int most)
        {
            using (Panel field = NewField(size))
            {
                var bubbles = Get<List<Bubble>>(field, "Bubbles");
                var old = bubbles.Take(30).ToList();
                foreach (Bubble b in old)
                {
                    b.IsVisible = false;
                    b.ImageNames.Add(b.GetPressedImageName());
                    // An hour back puts these well past the T1 delay.
                    b.Created = DateTime.Now.AddHours(-1);
                }
                // This one is hidden too but keeps its fresh Created time, so it must stay hidden.
                Bubble recent = bubbles[30];
                recent.IsVisible = false;
                // Starting from 0, the expected value counts the visible bubbles after the tick.
                // For 480x800 that is 91 - 31 + 20 = 80.
                Set(field, "MaxBubblesOnLevel", 0);

                Tick(field);

                var back = old.Where(b => b.IsVisible).ToList();
                Assert.Equal(most, back.Count);
                Assert.All(back, b => Assert.Empty(b.ImageNames));
                Assert.False(recent.IsVisible);
                Assert.Equal(bubbles.Count - 31 + most, Get<int>(field, "MaxBubblesOnLevel"));
            }
        }

        [Theory]
        [InlineData("240x320", 66, 98)]
        [InlineData("480x800", 190, 300)]
        public void TimeUpEndsTheGameOnce(string size, int top, int bottom)
        {
            using (Panel field = NewField(size))
            {
                int raised = 0;
                field.GetType().GetEvent("GameOver").AddEventHandler(field, new EventHandler((s, e) => raised++));
                Call(field, "Start");
                // Five minutes back makes the next tick find the time up.
                Set(field, "start", DateTime.Now.AddMinutes(-5));

                Tick(field);
                // A tap after game over must not count, so Hits stays 0.
                Tap(field, Get<List<Bubble>>(field, "Bubbles")[0].Location);

                Assert.Equal(1, raised);
                Assert.False(Get<Timer>(field, "timer1").Enabled);
                Assert.False(Get<Timer>(field, "timer2").Enabled);
                Assert.Equal(0, Get<int>(field, "Hits"));

                // The feedback sentence wraps: its box shows text below the first line.
                Bitmap buffer = Get<ScreenRenderInfo>(field, "screenRenderInfo").ScrBuffer;
                // Column 5 lies inside the 15-pixel margin that the scan skips, so it gives the
                // background to compare against.
                int background = buffer.GetPixel(5, bottom).ToArgb();
                bool wrapped = false;
                // Rows 66 to 98 on the small field, and 190 to 300 on the large one, are scanned
                // for any pixel off the background.
                for (int y = top; y <= bottom; y++)
                    for (int x = 15; x < field.Width - 15; x++)
                        wrapped |= buffer.GetPixel(x, y).ToArgb() != background;
                Assert.True(wrapped);
            }
        }

        [Theory]
        [InlineData("240x320")]
        [InlineData("480x800")]
        public void ResetStartsAFreshField(string size)
        {
            using (Panel field = NewField(size))
            {
                int raised = 0;
                field.GetType().GetEvent("GameOver").AddEventHandler(field, new EventHandler((s, e) => raised++));
                var bubbles = Get<List<Bubble>>(field, "Bubbles");
                Tap(field, bubbles[0].Location);
                // The game is ended before the reset, so the reset has to recover from game over.
                Set(field, "start", DateTime.Now.AddMinutes(-5));
                Tick(field);

                Call(field, "Reset");

                bubbles = Get<List<Bubble>>(field, "Bubbles");
                Assert.Equal(0, Get<int>(field, "Hits"));
                // The reset clears both counters and makes every bubble visible again.
                Assert.Equal(0, Get<int>(field, "CurrentVisible"));
                Assert.All(bubbles, b => Assert.True(b.IsVisible));
                Assert.Equal(bubbles.Count, Get<int>(field, "MaxBubblesOnLevel"));
                Assert.Equal(10000, Get<int>(field, "T1"));

                // A reset after game over plays again: the clock starts anew and taps count.
                Tick(field);
                Tap(field, bubbles[0].Location);
                Assert.Equal(1, raised);
                Assert.Equal(1, Get<int>(field, "Hits"));
            }
        }

        [Theory]
        [InlineData("240x320")]
        [InlineData("480x800")]
        public void CleanPaintClearsSplashesAndKeepsVisibility(string size)
        {
            using (Panel field = NewField(size))
            {
                var bubbles = Get<List<Bubble>>(field, "Bubbles");
                Tap(field, bubbles[0].Location);
                // A splash on a visible bubble checks that cleaning doesn't hide it.
                bubbles[1].ImageNames.Add("splash_red.png");

                Call(field, "CleanPaint");

                Assert.All(bubbles, b => Assert.Empty(b.ImageNames));
                // The tapped bubble stays hidden, because cleaning removes splashes but keeps
                // visibility.
                Assert.False(bubbles[0].IsVisible);
                Assert.True(bubbles[1].IsVisible);
            }
        }

        [Fact]
        public void NewsTickMovesToTheNextMessageAndWraps()
        {
            using (Panel field = NewField("480x800"))
            {
                int count = News.Instance.Messages.Count;
                // The test needs a news.txt of at least two lines beside the test binaries.
                Assert.True(count > 1);
                for (int i = 1; i <= count; i++)
                {
                    Call(field, "timer2_Tick", null, EventArgs.Empty);
                    // After i ticks the index is i mod count. With three messages it goes 1, 2,
                    // then wraps to 0.
                    Assert.Equal(i % count, Get<int>(field, "hIndex"));
                }
            }
        }

        [Fact]
        public void RenderDrawsTheEmbeddedImagesIntoTheBuffer()
        {
            using (Panel field = NewField("480x800"))
            {
                Bubble b = Get<List<Bubble>>(field, "Bubbles")[0];
                Bitmap buffer = Get<ScreenRenderInfo>(field, "screenRenderInfo").ScrBuffer;

                // (470, 148) lies right of the second row and between the first and third.
                Assert.Equal(Color.FromArgb(0x10, 0x18, 0x30).ToArgb(), buffer.GetPixel(470, 148).ToArgb());
                // The colour named like the enum member, such as Color.Red for Red, is expected at
                // the bubble's centre.
                Assert.Equal(Color.FromName(b.BubbleColor.ToString()).ToArgb(), buffer.GetPixel(b.Location.X, b.Location.Y).ToArgb());
            }
        }
    }
}
