using System;
using System.Collections.Generic;
using System.Drawing;

namespace ZalraTia
{
    public class Bubble
    {
        public Point Location { get; set; }
        public BubbleColor BubbleColor { get; set; }
        public bool IsVisible { get; set; }
        public DateTime Created { get; set; }

        /// <summary>
        /// The splashes painted on the bubble, drawn over it in the order added.
        /// </summary>
        public List<string> ImageNames { get; private set; }

        public Bubble(Point location, BubbleColor color)
        {
            Location = location;
            BubbleColor = color;
            Created = DateTime.Now;
            ImageNames = new List<string>();
        }

        /// <summary>
        /// A visible bubble takes a tap in the 85x85 square that BubbleFieldCtrl480x800 draws it in.
        /// </summary>
        public bool PtInRect(Point pt)
        {
            return IsVisible && new Rectangle(Location.X - 42, Location.Y - 42, 85, 85).Contains(pt);
        }

        /// <summary>
        /// A visible bubble takes a tap in the 42x42 square that BubbleFieldCtrl240x320 draws it in.
        /// </summary>
        public bool PtInRect2(Point pt)
        {
            return IsVisible && new Rectangle(Location.X - 21, Location.Y - 21, 42, 42).Contains(pt);
        }

        public string GetPressedImageName()
        {
            return "splash_" + BubbleColor.ToString().ToLower() + ".png";
        }
    }
}
