namespace ZalraTia
{
    /// <summary>
    /// The seven colours that RenderBubble draws; the fields pick one with Next(0, 7).
    /// </summary>
    public enum BubbleColor
    {
        Blue,
        Brown,
        Green,
        Purple,
        Red,
        Turquoise,
        Yellow
    }
}
