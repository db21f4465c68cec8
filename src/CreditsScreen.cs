/*
 * Shows a credits popup over the dimmed screens beneath it, and closes on a fresh press of A or B
 * from the controlling player. Each Update moves a byte counter up to 220 and back down to 0, and
 * the counter sets the red and blue of the section headings, so they slowly shift colour. Draw
 * fills the safe area, resets the shared y cursor to the top and calls showCreditsPage.
 * showCreditsPage then calls the title, text and text2 helpers in order; each draws at the current
 * y and moves it down, so call order sets the layout.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Allegory
{
    class CreditsScreen : GameScreen
    {
        /// <summary>
        /// y is the vertical drawing cursor shared by the helpers and is reset at the start of
        /// every Draw.
        /// </summary>
        int x, y;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Pulse value for heading colours; counterDir true means counting up.
        /// </summary>
        byte counter;
        bool counterDir;

        public CreditsScreen()
        {
            IsPopup = true;
            counter = 0;
            counterDir = true;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (counterDir)
            {
                counter++;
                // The turn is checked after the step, so the counter runs 0,1,…,220,219,…,0 (440
                // updates per cycle) and never nears the byte limit of 255.
                if (counter == 220)
                {
                    counterDir = false;
                }
            }
            else
            {
                counter--;
                if (counter == 0)
                {
                    counterDir = true;
                }
            }
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Needs a controlling player: reading Value on a null nullable throws.
            int playerIndex = (int)ControllingPlayer.Value;

            GamePadState currentGamePadState = input.CurrentGamePadStates[playerIndex];
            GamePadState lastGamePadState = input.LastGamePadStates[playerIndex];

            // Fires only on the frame a button goes from up to down, so holding A or B exits once.
            if ((currentGamePadState.IsButtonDown(Buttons.A) && lastGamePadState.IsButtonUp(Buttons.A)) || (currentGamePadState.IsButtonDown(Buttons.B) && lastGamePadState.IsButtonUp(Buttons.B)))
            {
                AudioManager.playFX("menuExit");
                ExitScreen();
            }
        }
        public override void Draw(GameTime gameTime)
        {
            // Dims what lies below by two thirds of the transition alpha, e.g. 255 gives 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            spriteBatch.Draw(ImageManager.BlankTexture, Allegory.safeArea, ImageManager.dialogBGColor);
            x = Allegory.safeArea.Left + 10;
            y = Allegory.safeArea.Top + 10;

            showCreditsPage();
            x = 200;
            // Puts the hint row one "P" height plus 15 pixels above the bottom of the safe area.
            y = (int)(Allegory.safeArea.Bottom - FontManager.menuHintFont.MeasureString("P").Y - 5) - 10;
            string hint = "press   or   to return";
            spriteBatch.DrawString(FontManager.menuHintFont, hint, new Vector2(Allegory.safeArea.Center.X - FontManager.menuHintFont.MeasureString(hint).X / 2, y), ImageManager.hintColor);
            // The controller-font glyphs sit at fixed screen x values, not relative to the centred
            // hint.
            spriteBatch.DrawString(FontManager.ControllerFont, "'", new Vector2(565, y - 22), Color.White, 0, Vector2.Zero, 0.35f, SpriteEffects.None, 0);
            spriteBatch.DrawString(FontManager.ControllerFont, ")", new Vector2(632, y - 22), Color.White, 0, Vector2.Zero, 0.35f, SpriteEffects.None, 0);

            spriteBatch.End();
        }
        public void showCreditsPage()
        {
            // Extra gap added between sections.
            int offset = 15;

            title("CREDITS");
            y += offset;
            text2("fonts", 50);
            text("boombox 2 by font.designer@mail.example");
            text("ModeNine (C)1998 Alex Sample (C)2001 Chris Sample fonts.example");
            y += offset;

            text2("sounds", 200);
            text("kore player by Native Instruments www.native-instruments.com");
            text("www.pacdv.com/sounds/");
            text("www.soungle.com");
            y += offset;

            text2("graphics", 150);
            text("www.noctua-graphics.de");
            text("www.texturise.com");
            text("seamlesstextures.net");
        }
        public void title(string title)
        {
            // Centred horizontally; y then moves down by the measured height plus 13.
            ScreenManager.DrawBorderString(FontManager.Font4, title, new Vector2(Allegory.safeArea.Center.X-FontManager.Font4.MeasureString(title).X/2, y), Color.Yellow);
            y += (int)FontManager.Font4.MeasureString(title).Y + 13;
        }
        public void text(string text)
        {
            spriteBatch.DrawString(FontManager.Font5, text, new Vector2(Allegory.safeArea.Left+10, y), Color.WhiteSmoke);
            // The line step comes from Font2's measured height of the text plus 10, even though
            // the text is drawn in Font5.
            y += (int)FontManager.Font2.MeasureString(text).Y + 10;
        }
        public void text2(string text, byte green)
        {
            // Red follows counter and blue its complement, e.g. counter 0 gives (0, green, 255)
            // and counter 220 gives (220, green, 35).
            spriteBatch.DrawString(FontManager.Font4, text, new Vector2(Allegory.safeArea.Left+10, y), new Color(counter, green, (byte)(255 - counter)));
            y += (int)FontManager.Font4.MeasureString(text).Y;
            y += 10;
        }
    }
}
