namespace ZalraTia
{
    /// <summary>
    /// The fields only construct it.
    /// </summary>
    public class LED
    {
    }
}
