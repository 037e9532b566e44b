using System;

namespace ZalraTia
{
    /// <summary>
    /// Runs the fields' animations. The fields give it none, so Start and Dispose have nothing to do.
    /// </summary>
    public class AnimationEngine : IDisposable
    {
        public void Start()
        {
        }

        public void Dispose()
        {
        }
    }
}
