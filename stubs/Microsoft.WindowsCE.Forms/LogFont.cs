// Stand-in for the Windows Mobile device library: the font description that the fields fill in.
namespace Microsoft.WindowsCE.Forms
{
    public enum LogFontWeight
    {
        Normal = 400,
        Bold = 700
    }

    public enum LogFontQuality
    {
        ClearType = 5
    }

    public enum LogFontPitchAndFamily
    {
        Default = 0
    }

    public class LogFont
    {
        public int Height;
        public int Escapement;
        public LogFontWeight Weight;
        public byte Italic;
        public byte Underline;
        public byte StrikeOut;
        public LogFontQuality Quality;
        public string FaceName;
        public LogFontPitchAndFamily PitchAndFamily;
    }
}
