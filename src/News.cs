using System;
using System.Collections.Generic;
using System.IO;

namespace ZalraTia
{
    /// <summary>
    /// The news lines shown in the bar: one message a line of news.txt in the program's folder.
    /// </summary>
    public class News
    {
        public static readonly News Instance = new News();

        public List<string> Messages { get; private set; }

        private News()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "news.txt");
            Messages = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
        }
    }
}
