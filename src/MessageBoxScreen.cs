using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Allegory
{
    /// <summary>
    /// Yes/no popup: select raises Accepted, cancel raises Cancelled, and either one closes it
    /// after playing its sound.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        private string message;
        /// <summary>
        /// Event raised when the user selects ok.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;

        /// <summary>
        /// Event raised when the user cancels the message box.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message to display</param>
        public MessageBoxScreen(string message)
        {
            this.message = message;

            IsPopup = true;
        }

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        /// <param name="input"></param>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Select is tested first, so if both are pressed in the same frame only Accepted
                // fires.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));
                AudioManager.playFX("menuSelect");

                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                AudioManager.playFX("menuExit");
                ExitScreen();
            }
        }


        /// <summary>
        /// Draws the message box.
        /// </summary>
        /// <param name="gameTime">gameTime</param>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Width fits only the message plus 10 pixels each side.
            int width = (int)FontManager.menuEntryFont.MeasureString(message).X + 20;
            // Height is two rows of message text plus 30 pixels, one row for the message and one
            // for the hint; a 30-pixel row gives 90.
            int height = (int)FontManager.menuEntryFont.MeasureString(message).Y * 2 + 30;

            Rectangle backgroundRectangle = new Rectangle(Allegory.safeArea.Center.X - (width / 2), Allegory.safeArea.Center.Y - (height / 2), width, height);

            spriteBatch.Begin();

            // Draw the background rectangle.
            spriteBatch.Draw(ImageManager.BlankTexture, backgroundRectangle, ImageManager.dialogBGColor);

            // Draw the message box text.
            ScreenManager.DrawBorderString(FontManager.menuEntryFont, message, new Vector2(Allegory.safeArea.Center.X - FontManager.menuEntryFont.MeasureString(message).X / 2, backgroundRectangle.Top + 10), Color.Yellow);
            // Hint sits 30 pixels above the bottom edge, in the second row reserved by the height.
            int top = backgroundRectangle.Bottom - 30;
            string hint = "Yes   No";
            spriteBatch.DrawString(FontManager.menuHintFont, hint, new Vector2(backgroundRectangle.Center.X - FontManager.menuHintFont.MeasureString(hint).X / 2+10, top), ImageManager.hintColor);
            // Relative to the hint's drawn left edge, which is shifted 10 right, the first glyph
            // sits 30 pixels left and the second 54 pixels right, both 22 pixels higher at 35%
            // scale.
            spriteBatch.DrawString(FontManager.ControllerFont, "'", new Vector2(backgroundRectangle.Center.X - FontManager.menuHintFont.MeasureString(hint).X / 2-20, top-22), Color.White, 0, Vector2.Zero, 0.35f, SpriteEffects.None, 0);
            spriteBatch.DrawString(FontManager.ControllerFont, ")", new Vector2(backgroundRectangle.Center.X - FontManager.menuHintFont.MeasureString(hint).X / 2 + 64, top - 22 ), Color.White, 0, Vector2.Zero, 0.35f, SpriteEffects.None, 0);
            spriteBatch.End();
        }

    }
}
