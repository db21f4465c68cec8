using System;
using Microsoft.Xna.Framework;

namespace Allegory
{
    /// <summary>
    /// Carries which player triggered a menu event, so handlers know the pad even when the screen
    /// accepted input from any player.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        /// <summary>
        /// The playerIndex enum constant
        /// </summary>
        private PlayerIndex playerIndex;

        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="playerIndex">player index</param>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// Public playerIndex accessor
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
