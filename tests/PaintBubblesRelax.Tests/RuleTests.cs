/*
 * Checks the rules the fields rely on: Bubble's hit squares, the resolution lookup in Options and
 * News reading news.txt. Fresh Options and News come from their private constructors, so the
 * shared instances stay untouched.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Xunit;
using ZalraTia;

namespace PaintBubblesRelax.Tests
{
    /// <summary>
    /// The rules that the fields' jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void HitTestsCoverTheDrawnSquaresOfVisibleBubblesOnly()
        {
            var b = new Bubble(new Point(100, 100), BubbleColor.Red);
            b.IsVisible = true;

            // Rectangle(58, 58, 85, 85) holds 58 to 142, since Contains excludes the right and
            // bottom edges. So 143 is outside, and 57 lies above the top.
            Assert.True(b.PtInRect(new Point(58, 58)));
            Assert.True(b.PtInRect(new Point(142, 142)));
            Assert.False(b.PtInRect(new Point(143, 100)));
            Assert.False(b.PtInRect(new Point(100, 57)));

            // Rectangle(79, 79, 42, 42) holds 79 to 120, so 121 and 78 fall outside.
            Assert.True(b.PtInRect2(new Point(79, 79)));
            Assert.True(b.PtInRect2(new Point(120, 120)));
            Assert.False(b.PtInRect2(new Point(121, 100)));
            Assert.False(b.PtInRect2(new Point(100, 78)));

            // Hidden, the bubble refuses even its own centre.
            b.IsVisible = false;
            Assert.False(b.PtInRect(b.Location));
            Assert.False(b.PtInRect2(b.Location));
        }

        [Fact]
        public void OptionsPicksTheResolutionOfTheScreen()
        {
            // The README's test command runs on a 480x800 screen.
            var options = (Options)Activator.CreateInstance(typeof(Options), true);
            Assert.Equal(ScreenResolution.n480x800, options.ScreenResolution);

            MethodInfo resolutionOf = typeof(Options).GetMethod("ResolutionOf", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal(ScreenResolution.n320x320, resolutionOf.Invoke(null, new object[] { new Size(320, 320) }));
            // 1024x768 names no member, so the lookup falls back to n240x320.
            Assert.Equal(ScreenResolution.n240x320, resolutionOf.Invoke(null, new object[] { new Size(1024, 768) }));
        }

        [Fact]
        public void NewsReadsNewsTxtAndHasNoMessagesWithoutIt()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "news.txt");
            Assert.Equal(File.ReadAllLines(path), News.Instance.Messages);

            // The file is moved away only while a fresh News is built, and the finally puts it
            // back for later tests.
            File.Move(path, path + ".away");
            try
            {
                var news = (News)Activator.CreateInstance(typeof(News), true);
                Assert.Empty(news.Messages);
            }
            finally
            {
                File.Move(path + ".away", path);
            }
        }
    }
}
