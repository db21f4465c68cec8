/*
 * Popup showing a "notice" heading, one or more centred lines and a continue hint. Its box size
 * comes from the widest line and the line count, and it is centred in the safe area. Select or
 * cancel both raise Accepted and close the screen, so the notice can't be refused.
 */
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
    class NoticeScreen : GameScreen
    {
        /// <summary>
        /// One entry per displayed line.
        /// </summary>
        private string[] message;

        public event EventHandler<PlayerIndexEventArgs> Accepted;

        public NoticeScreen(string[] message)
        {
            this.message = message;

            IsPopup = true;
        }

        public NoticeScreen(string message)
        {
            // Wraps the single string so Draw treats both constructors alike.
            string[] messageArray = { message};
            this.message = messageArray;

            IsPopup = true;
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted
            // event, so it can tell which player triggered it.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex) ||
                input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                // The same exit sound is played whether the player selected or cancelled.
                AudioManager.playFX("menuExit");
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            int width=0;
            int index;
            // Finds the widest line in messageFont; with no lines the box width ends up 20.
            for (index=0; index<message.Length; index++)
            {
                if ((int)FontManager.messageFont.MeasureString(message[index]).X > width)
                {
                    width = (int)FontManager.messageFont.MeasureString(message[index]).X;
                }
            }
            width = width + 20;
            int height = (int)(FontManager.menuTitleFont.MeasureString("notice").Y + FontManager.messageFont.MeasureString("W").Y * (message.Length+1)) + 40;

            // Centred both ways on the safe area.
            Rectangle backgroundRectangle = new Rectangle(Allegory.safeArea.Center.X - (width / 2), Allegory.safeArea.Center.Y-(height/2), width, height);

            spriteBatch.Begin();

            // Draw the background rectangle.
            spriteBatch.Draw(ImageManager.BlankTexture, backgroundRectangle, ImageManager.dialogBGColor);

            // The title sits 10 pixels below the box top.
            int top = backgroundRectangle.Top + 10;
            ScreenManager.DrawBorderString(FontManager.menuTitleFont, "notice", new Vector2(backgroundRectangle.Center.X - FontManager.menuTitleFont.MeasureString("notice").X / 2, top), Color.Yellow);

            // Draw the message box text.
            top += (int)FontManager.menuTitleFont.MeasureString("notice").Y+10;
            // Each line is centred on its own width; the step uses the height of "Y", so spacing
            // is uniform whatever the text.
            for (index = 0; index < message.Length; index++)
            {
                spriteBatch.DrawString(FontManager.messageFont, message[index], new Vector2(backgroundRectangle.Center.X - FontManager.messageFont.MeasureString(message[index]).X/2, top), Color.White);
                top += (int)FontManager.messageFont.MeasureString("Y").Y;
            }
            // The hint is anchored 35 pixels above the box bottom, independent of the line layout.
            top = backgroundRectangle.Bottom-35;
            string hint="continue";
            int hintWidth = (int)FontManager.menuHintFont.MeasureString(hint).X;
            spriteBatch.DrawString(FontManager.menuHintFont, hint, new Vector2(backgroundRectangle.Center.X - hintWidth / 2, top), ImageManager.hintColor);
            // The glyph sits 35 pixels left of the hint's left edge and 22 pixels above it.
            spriteBatch.DrawString(FontManager.ControllerFont, "'", new Vector2(backgroundRectangle.Center.X - FontManager.menuHintFont.MeasureString(hint).X / 2 - 35, top - 22), Color.White, 0, Vector2.Zero, 0.35f, SpriteEffects.None, 0);
            spriteBatch.End();
        }
    }
}
