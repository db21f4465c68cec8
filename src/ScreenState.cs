using Microsoft.Xna.Framework;

namespace Allegory
{
    /// <summary>
    /// Screen state is used for transitioning between screens
    /// </summary>
    public enum ScreenState
    {
        TransitionOn=0,
        Active=1,
        TransitionOff=2,
        /// <summary>
        /// Follows on from the explicit values, so Hidden is 3.
        /// </summary>
        Hidden,
    }
}
