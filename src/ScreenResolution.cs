namespace ZalraTia
{
    /// <summary>
    /// Screen sizes, width x height. BubbleFieldCtrl240x320 lays out the first two,
    /// BubbleFieldCtrl480x800 the others.
    /// </summary>
    public enum ScreenResolution
    {
        n240x320,
        n320x320,
        n320x480,
        n480x480,
        n480x640,
        n480x800
    }
}
