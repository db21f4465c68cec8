/*
 * Shows a two-page help popup: how to play and the controls on the first page, the game modes on
 * the second. HandleInput flips between the pages on a fresh left or right press and closes the
 * screen on A or B. Draw fades the background, fills the safe area with the dialog color, then
 * lays out lines from top to bottom through a shared y cursor. The title, text, text2 and gameMode
 * helpers each draw at that cursor and then advance it. Controller glyphs and bitmaps are placed
 * by fixed pixel coordinates or by offsets from the cursor, so their positions depend on the
 * wording and fonts used.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Allegory
{
    class InstructionScreen : GameScreen
    {
        const int PAGES = 2;

        /// <summary>
        /// Current page index, 0 or 1; shown to the player as page + 1.
        /// </summary>
        private int page;

        private int x;
        /// <summary>
        /// Running vertical layout cursor in pixels. Draw resets it every frame before the helpers
        /// advance it.
        /// </summary>
        private int y;

        /// <summary>
        /// Taken from the ScreenManager on each Draw. The helper methods draw with it, so they only
        /// work between the Begin and End calls in Draw.
        /// </summary>
        private SpriteBatch spriteBatch;


        public InstructionScreen()
        {
            page = 0;
            IsPopup= true;

        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
           
            
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        }

     

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            int playerIndex = (int)ControllingPlayer.Value;

            // ControllingPlayer must have a value here, because reading Value of an empty nullable
            // throws. Both the current and previous states are read so that presses can be
            // detected.
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];
            GamePadState lastGamePadState = input.LastGamePadStates[playerIndex];


            // A button counts only when it is down now and was up last frame, so holding a
            // direction flips the page once rather than every frame. Either direction toggles,
            // since with two pages left and right lead to the same page.
            if (gamePadState.IsButtonDown(Buttons.DPadRight) && lastGamePadState.IsButtonUp(Buttons.DPadRight) ||
                gamePadState.IsButtonDown(Buttons.DPadLeft) && lastGamePadState.IsButtonUp(Buttons.DPadLeft)  ||
                gamePadState.IsButtonDown(Buttons.LeftThumbstickRight) && lastGamePadState.IsButtonUp(Buttons.LeftThumbstickRight)  ||
                gamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) && lastGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft) )
            {
                AudioManager.playFX("menuvoice");
                if (page == 0)

                    page = 1;
                else
                    page = 0;

            }



            // A and B both close the popup; this screen has no separate confirm action.
            if (gamePadState.IsButtonDown(Buttons.A) && lastGamePadState.IsButtonUp(Buttons.A) ||
                gamePadState.IsButtonDown(Buttons.B) && lastGamePadState.IsButtonUp(Buttons.B))
            {
                AudioManager.playFX("menuExit");
                ExitScreen();
            }
         }

       

        public override void Draw(GameTime gameTime)
        {
            // fade the background a little for the message box
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            // draw the blank dialog box background
            spriteBatch.Draw(ImageManager.BlankTexture,
                         Allegory.safeArea,
                         ImageManager.dialogBGColor);

            x = Allegory.safeArea.Left + 10;
            // The cursor starts 20 pixels below the top of the safe area, which is 71 + 20 = 91
            // with the rectangle set in Allegory.
            y = Allegory.safeArea.Top + 20;

            // draw the page number in the top right corner
            string str = "Page " + (page + 1) + "/" + PAGES;

            // Right-aligned 20 pixels inside the safe area's right edge, which lies at 127 + 1024
            // = 1151.
            spriteBatch.DrawString(FontManager.menuHintFont, str,
                                    new Vector2(Allegory.safeArea.Right - FontManager.menuHintFont.MeasureString(str).X - 20,
                                                y + 2), ImageManager.hintColor);

            // display each page
            switch ( page ) {
                // Each page method continues from the y cursor and leaves it below its last line.
                case 0:
                    showPage0();
                    break;

                case 1:
                    showPage1();
                    break;
              }


            // hint text at the bottom of the page
            x = 200;
            // The hint line is placed up from the safe area bottom (647) by one Font2 line height
            // plus 15 pixels, regardless of how far the page content reached.
            y = (int)(Allegory.safeArea.Bottom - FontManager.Font2.MeasureString("P").Y - 5) - 10;

            // The runs of spaces leave gaps for the controller glyphs drawn below at fixed X
            // positions, so changing this text or its font means moving those positions too.
            str = "use    or   to change page        or   to return";
            spriteBatch.DrawString(FontManager.menuHintFont, str,
                                    new Vector2(Allegory.safeArea.Center.X - FontManager.menuHintFont.MeasureString(str).X/2,
                                                 y), ImageManager.hintColor);


            // draw the bumpers
            y -= 5;
            // Glyphs are placed at fixed coordinates rather than measured from the string, and
            // scaled down to 0.2 to fit the hint line.
            spriteBatch.DrawString(FontManager.ControllerFont, "!",
                                   new Vector2(355, y - 3),
                                   Color.White, 0, Vector2.Zero, .2f, SpriteEffects.None, 0);

            spriteBatch.DrawString(FontManager.ControllerFont, " ",
                                   new Vector2(436, y - 3),
                                   Color.White, 0, Vector2.Zero, .2f, SpriteEffects.None, 0);

            // draw the buttons
            spriteBatch.DrawString(FontManager.ControllerFont, "'",
                                   new Vector2(742, y - 15),
                                   Color.White, 0, Vector2.Zero, .35f, SpriteEffects.None, 0);

            spriteBatch.DrawString(FontManager.ControllerFont, ")",
                                  new Vector2(816, y - 15),
                                  Color.White, 0, Vector2.Zero, .35f, SpriteEffects.None, 0);



            spriteBatch.End();

                                    
        }

        public void showPage0()
        {
            title("how to play");


            // Extra gap between the title and the body text.
            y += 26;
            text("Use the shield       to protect the Follower    from the enemy     as");
            // Images are drawn after the text line they belong to, when y has already moved past
            // that line, so negative offsets such as y - 65 reach back up to it.
            spriteBatch.Draw(ImageManager.ShieldBitmap, new Vector2(348, y - 65), ImageManager.shieldColor);
            spriteBatch.Draw(ImageManager.FollowerBitmap, new Vector2(765, y - 42), Color.White);
            spriteBatch.Draw(ImageManager.getEnemyBitmap(0), new Vector2(1025, y - 42), Color.Cyan);

            y += 24;
            text("it travels along its way to the Goal   .");
            spriteBatch.Draw(ImageManager.TargetBitmap, new Vector2(645, y - 45), new Color(200, 200, 200, 255));

            y += 24;
            text("As the game progresses, you will gain slowdowns, that can be used to");

            y += 24;
            text("slow the enemy down for a short amount of time.");

            y += 24;
            text("The game features ten levels of increasing difficulty.");

            y += 18;
            title("controls");

            y += 12;
            
            text("Use     or    (left or right) to move the shield");
            // The glyphs fill the spaces left in the line just drawn, again at fixed X and at an
            // offset back from the advanced cursor.
            spriteBatch.DrawString(FontManager.ControllerFont, "!",
                                   new Vector2(192, y - 50),
                                   Color.White, 0, Vector2.Zero, .25f, SpriteEffects.None, 0);

            spriteBatch.DrawString(FontManager.ControllerFont, " ",
                                   new Vector2(289, y - 50),
                                   Color.White, 0, Vector2.Zero, .25f, SpriteEffects.None, 0);


            y += 22;


            text("Press    or      to use a slowdown");
            spriteBatch.DrawString(FontManager.ControllerFont, "'",
                                   new Vector2(218, y - 62),
                                   Color.White, 0, Vector2.Zero, .4f, SpriteEffects.None, 0);

            spriteBatch.DrawString(FontManager.ControllerFont, "-",
                                   new Vector2(300, y - 52),
                                   Color.White, 0, Vector2.Zero, .3f, SpriteEffects.None, 0);

        }

        public void showPage1()
        {
            // Describes the five entries of Allegory.gameModes by index, so the order here must
            // match that array. y is pulled up 6 pixels so that all five blocks fit.
            title("game modes");
            y -= 6;

            gameMode(Allegory.gameModes[0]);
            text2("The Follower and the enemies move at a slower speed");
            text2("The path to the next Goal is shown");

         
            gameMode(Allegory.gameModes[1]);
            text2("The Follower and the enemies move at moderate speed");
            text2("The path to the next Goal is shown");


            gameMode(Allegory.gameModes[2]);
            text2("The Follower and the enemies move faster");
            text2("The path to the next Goal is shown");


            gameMode(Allegory.gameModes[3]);
            text2("The Follower and the enemies move at moderate speed");
            text2("The path to the next Goal is not shown");


            gameMode(Allegory.gameModes[4] + " (are you ready for this ?)");
            text2("The Follower and the enemies move faster");
            text2("The path to the next Goal is not shown");

        }

        public void title(string title)
        {

            // Draws in Font4 with a border, centered on the safe area using the width measured in
            // Font2, then moves the cursor down by the Font4 height plus 10.
            ScreenManager.DrawBorderString(FontManager.Font4, title,
                new Vector2(Allegory.safeArea.Center.X - FontManager.Font2.MeasureString(title).X/2, y),Color.Yellow);

            y += (int)FontManager.Font4.MeasureString(title).Y + 10;

        }

        public void text(string text)
        {

            // Body line drawn at the safe area's left edge plus 10. The cursor advances by the
            // line's measured height plus 10, so a multi-line string pushes later lines further
            // down.
            spriteBatch.DrawString(FontManager.Font5, text,
                                new Vector2(Allegory.safeArea.Left + 10, y), Color.WhiteSmoke);

            y += (int)FontManager.Font5.MeasureString(text).Y + 10;


        }

        public void text2(string text)
        {

            // Indented 25 pixels more than text and spaced more tightly (6 instead of 10), so the
            // two description lines group under their mode heading.
            spriteBatch.DrawString(FontManager.Font5, text,
                                new Vector2(Allegory.safeArea.Left + 35, y), Color.WhiteSmoke);

            y += (int)FontManager.Font5.MeasureString(text).Y + 6;


        }

        public void gameMode(string text)
        {

            // Mode heading indented between text and text2, with 2 pixels above and 3 below, in a
            // cyan tint that sets it apart from the white body lines.
            y += 2;
            spriteBatch.DrawString(FontManager.Font5, text,
                              new Vector2(Allegory.safeArea.Left + 20, y), new Color(140,210,210));

            y += (int)FontManager.Font5.MeasureString(text).Y + 3;


        }



    }
}
