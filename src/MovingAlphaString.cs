using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Allegory
{
    /// <summary>
    /// Stores a string that moves up the screen while fading
    /// </summary>
    class MovingAlphaString
    {
        /// <summary>
        /// position on map
        /// </summary>
        private Vector2 position;
        /// <summary>
        /// number of times left to decrement alpha
        /// </summary>
        private Byte alphaCounter;
        /// <summary>
        /// the message
        /// </summary>
        private string message;

        /// <summary>
        /// Sets position, alphaCounter, and message
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="position">position</param>
        /// <param name="alphaCounter">alpha counter</param>
        public MovingAlphaString(string message, Vector2 position, Byte alphaCounter)
        {
            this.message = message;
            this.position = position;
            this.alphaCounter = alphaCounter;
        }

        /// <summary>
        /// Updates the string position and alpha counter
        /// </summary>
        /// <returns>true once the alpha counter has run out</returns>
        public bool updatePosition()
        {
            // Each call rises and counts down by up to two steps; the guards stop the byte from
            // wrapping from 0 to 255. Starting at 5, calls leave 3, 1, then 0, moving 5 pixels in
            // all.
            if (alphaCounter != 0)
            {
                // Decreasing Y moves the text up the screen.
                position.Y--;
                alphaCounter--;
            }
            if (alphaCounter != 0)
            {
                position.Y--;
                alphaCounter--;
            }
            // A counter of 0 returns true at once without moving.
            return alphaCounter == 0;
        }

        /// <summary>
        /// Public Message Getter and Setter
        /// </summary>
        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        /// <summary>
        /// Public Position Getter and Setter
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Public AlphaCounter Getter and Setter
        /// </summary>
        public Byte AlphaCounter
        {
            get { return alphaCounter; }
            set { alphaCounter = value; }
        }
    }
}
