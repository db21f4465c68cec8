/*
 * Shows the title menu: a horizontal row of entries, with an extra Purchase entry in trial mode, a
 * hi-score table paged by the shoulder buttons, and a shader-animated background. Update advances
 * three animations: a shader counter that bounces between two bounds, the spinning selection
 * marker, and a fade-in of that marker after each move. HandleInput moves the selection and the
 * hi-score page with wrap-around. On A or Start it maps the selected index to an action; that
 * mapping depends on Guide.IsTrialMode, because the two entry lists differ from index 3 on. Draw
 * renders the background in its own batch through BgEffect, then the title, the menu (drawMenu),
 * the table (drawHiScores) and the logo in a second batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Allegory
{
    class TitleScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// The counter moves 0.0005 per Update between 0.1 and 0.5, so one sweep takes (0.5 - 0.1)
        /// / 0.0005 = 800 updates.
        /// </summary>
        const float SHADER_COUNTER_LOWER = 0.1f;
        const float SHADER_COUNTER_UPPER = 0.5f;
        const float TITLE_BG_ALPHA = 0.6f;
        const float SHADER_COUNTER_DELTA = 0.0005f;

        /// <summary>
        /// Positions matter, since HandleInput switches on the index: in the trial list Purchase
        /// sits at 3, which pushes Credits to 4 and Quit to 5.
        /// </summary>
        String[] menuVoices = { "Start", "Options", "How to Play", "Credits", "Quit" };
        String[] menuVoicesTrial = { "Start", "Options", "How to Play", "Purchase", "Credits", "Quit" };
        
        String menuVoiceString = "menuvoice";
        String gameTitleString = "Allegory";
        String menuSelectString = "menuSelect";
        String copyright = "copyright 2010";
        String quitMessage = "do you want to leave the game ?";
        String newHiScoreString = "new !";
        /// <summary>
        /// Only measured, never drawn: its width fixes where the side glyphs of the hi-score
        /// heading go, whatever mode name is shown.
        /// </summary>
        String hiScoreTitleFormatString = "Hi Scores - Guideless";
        String pleaseSignInString = "Please sign in to Xbox LIVE first!";
        String[] allowedMessage = {"Sorry, but it seems that you are not allowed", "to purchase content"};
        
        /// <summary>
        /// Indexes both Allegory.gameModes and the score offsets, so it must stay within 0 to
        /// gameModes.Length - 1; the shoulder-button handlers wrap to keep it there.
        /// </summary>
        public int hiScoresPage;
        int selectedVoice;
        
        bool shaderCounterDirection;
        
        float shaderCounter;
        float rotation;
        
        /// <summary>
        /// Alpha of the selection marker: set to 0 on every move and raised in Update until it
        /// reaches 255.
        /// </summary>
        byte selectedVoiceAlpha;
        int previouslySelectedVoice;
        #endregion

        #region Properties
        public int HiScoresPage { set { hiScoresPage = value; } }

        #endregion

        #region Initialization
        public TitleScreen()
        {
            AudioManager.playTitle();
            selectedVoice = 0;
            // Opens the hi-score table on the game mode stored in settings rather than on the
            // first mode.
            hiScoresPage = StorageManager.settings.gameMode;
            shaderCounter = SHADER_COUNTER_LOWER;
            shaderCounterDirection = true;
            rotation = 0.0f;
            selectedVoiceAlpha = 255;
            previouslySelectedVoice = 0;
        }
        #endregion

        #region Updating
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            //update background shader variables
            if (shaderCounterDirection) { shaderCounter += SHADER_COUNTER_DELTA; }
            else { shaderCounter -= SHADER_COUNTER_DELTA; }

            // The direction flips only after a bound is passed, so the counter briefly goes a step
            // beyond 0.1 or 0.5 before turning back.
            if ((shaderCounter > SHADER_COUNTER_UPPER) || (shaderCounter < SHADER_COUNTER_LOWER))
            {
                shaderCounterDirection = !shaderCounterDirection;
            }

            //update selection indicator arrow
            if (!otherScreenHasFocus)
            {
                // The marker spins only while no other screen has focus; 100 steps make one full
                // turn, because drawMenu uses rotation / 100 as a fraction of 2π.
                rotation++;

                // The exact float comparison works because adding 1 to small whole-number floats
                // stays exact.
                if (rotation == 100.0f) { rotation = 0.0f; }
            }

            // Fade trace from 0: 30, 60, ... 210, 240, then 240 > 225 snaps to 255. That check
            // also keeps the byte from wrapping, since 240 + 30 would overflow.
            if (selectedVoiceAlpha < 255)
            {
                if (selectedVoiceAlpha > 225)
                {
                    selectedVoiceAlpha = 255;
                }
                else
                {
                    selectedVoiceAlpha += 30;
                }
            }
        }
        #endregion 
        
        #region Handle Input
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            PlayerIndex playerIndex;

            // Each button check below is separate, not else-if, so several actions can run in the
            // same call.
            if (input.IsNewButtonPress(Buttons.Back, null, out playerIndex))
            {
                exit(playerIndex);
            }
            if (input.IsNewButtonPress(Buttons.DPadLeft, null, out playerIndex) || 
                input.IsNewButtonPress(Buttons.LeftThumbstickLeft, null, out playerIndex))
            {
                AudioManager.playFX(menuVoiceString);

                previouslySelectedVoice = selectedVoice;
                selectedVoiceAlpha = 0;

                // Wraps from the first entry to the last index of whichever list is active, 4
                // normally or 5 in trial mode.
                if (selectedVoice == 0)
                {
                    selectedVoice = (Guide.IsTrialMode ? (menuVoicesTrial.Length - 1) : (menuVoices.Length - 1));
                }
                else
                {
                    selectedVoice--;
                }
            }
            if (input.IsNewButtonPress(Buttons.LeftShoulder, null, out playerIndex))
            {
                AudioManager.playFX(menuVoiceString);

                // Shoulder buttons page through the game modes' tables with wrap-around,
                // independent of the menu selection.
                if (hiScoresPage == 0)
                {
                    hiScoresPage = (Allegory.gameModes.Length - 1);
                }
                else
                {
                    hiScoresPage--;
                }
            }
            if (input.IsNewButtonPress(Buttons.RightShoulder, null, out playerIndex))
            {
                AudioManager.playFX(menuVoiceString);

                if (hiScoresPage == (Allegory.gameModes.Length - 1))
                {
                    hiScoresPage = 0;
                }
                else
                {
                    hiScoresPage++;
                }
            }
            if (input.IsNewButtonPress(Buttons.DPadRight, null, out playerIndex) || 
                input.IsNewButtonPress(Buttons.LeftThumbstickRight, null, out playerIndex))
            {
                AudioManager.playFX(menuVoiceString);

                previouslySelectedVoice = selectedVoice;
                selectedVoiceAlpha = 0;

                // Mirror of the left move: from the last index of the active list, wrap to 0.
                if (selectedVoice == (Guide.IsTrialMode ? (menuVoicesTrial.Length - 1) : (menuVoices.Length - 1)))
                {
                    selectedVoice = 0;
                }
                else
                {
                    selectedVoice++;
                }
            }
            if (input.IsNewButtonPress(Buttons.A, null, out playerIndex) || 
                input.IsNewButtonPress(Buttons.Start, null, out playerIndex))
            {
                AudioManager.playFX(menuSelectString);

                switch (selectedVoice)
                {
                    case 0:
                        {
                            // Title music is stopped and game-mode music started before the mode
                            // screen is pushed; that screen receives this screen as its argument.
                            AudioManager.stopTitle();
                            AudioManager.playGameMode();
                            ScreenManager.AddScreen(new GameModeScreen(this), playerIndex);
                            break;
                        }
                    case 1:
                        {
                            ScreenManager.AddScreen(new OptionsMenuScreen(null), playerIndex);
                            break;
                        }
                    case 2:
                        {
                            ScreenManager.AddScreen(new InstructionScreen(), playerIndex);
                            break;
                        }
                    case 3:
                        {
                            // Index 3 is Purchase in trial mode and Credits otherwise; index 4 is
                            // Credits in trial and Quit otherwise; index 5 exists only in trial
                            // mode.
                            if (Guide.IsTrialMode)
                            {
                                purchase(playerIndex);
                            }
                            else
                            {
                                ScreenManager.AddScreen(new CreditsScreen(), playerIndex);
                            }
                            break;
                        }
                    case 4:
                        {
                            if (Guide.IsTrialMode)
                            {
                                ScreenManager.AddScreen(new CreditsScreen(), playerIndex);
                            }
                            else
                            {
                                exit(playerIndex);
                            }
                            break;
                        }
                    case 5:
                        {
                            exit(playerIndex);
                            break;
                        }            
                }
            }
        }
        #endregion

        #region Drawing
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.GraphicsDevice.Clear(ImageManager.titleBGColor);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            // The background is drawn in its own immediate batch, so the shader applied below
            // applies to it, before the main batch. Everything drawn later lands on top of it.
            ImageManager.BgEffect.CurrentTechnique = ImageManager.BgEffect.Techniques["bgTechnique"];
            // The bouncing counter drives the background animation, while the opacity stays at the
            // fixed 0.6.
            ImageManager.BgEffect.Parameters["counter"].SetValue(shaderCounter);
            ImageManager.BgEffect.Parameters["alpha"].SetValue(TITLE_BG_ALPHA);
            ImageManager.BgEffect.CurrentTechnique.Passes[0].Apply();
            spriteBatch.Draw(ImageManager.TitleBitmap, new Rectangle(0, 0, Allegory.SCREEN_WIDTH, Allegory.SCREEN_HEIGHT), Color.White);
            spriteBatch.End();

            //main sprite batch
            spriteBatch.Begin();

            //draw title
            ScreenManager.DrawBorderString(FontManager.titleFont, gameTitleString,
                                           new Vector2((Allegory.safeArea.Center.X - FontManager.titleFont.MeasureString(gameTitleString).X / 2),
                                                        Allegory.safeArea.Top + 5), Color.Yellow);

            //draw menu
            drawMenu(200);

            //draw hi scores
            drawHiScores(280);

            int yStart = 590;

            spriteBatch.DrawString(FontManager.copyrightFont, copyright, 
                                   new Vector2((Allegory.safeArea.Center.X - (FontManager.copyrightFont.MeasureString(copyright).X + ImageManager.LogoBitmap.Width) / 2), yStart), 
                                   new Color(198, 186, 189));

            spriteBatch.Draw(ImageManager.LogoBitmap, 
                             new Vector2(Allegory.safeArea.Center.X + FontManager.Font2.MeasureString(copyright).X/2 - 22,
                                         Allegory.safeArea.Bottom - ImageManager.LogoBitmap.Height/2 - 50), Color.White);
            
            spriteBatch.End();
        }
        #endregion

        #region Exit Functions

        /// <summary>
        /// Queries the user for confirmation to quit the current game session.
        /// </summary>
        public void exit(PlayerIndex playerIndex)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(quitMessage);
            // The game exits only when the box is accepted; no handler is attached for any other
            // answer.
            confirmQuitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, playerIndex);
        }
        
        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to leave the game?" message box. 
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        #endregion

        #region Drawing Functions

        /// <summary>
        /// Draws a centered heading for the current page with two small ControllerFont glyphs at
        /// 0.2 scale beside it, then one row per score slot of that game mode. The glyph positions
        /// come from the fixed format string's width, so the markers stay put while the centered
        /// heading text changes with the mode name.
        /// </summary>
        public void drawHiScores(int yStart)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            int yPosition = yStart;
            float hiScoreSpacerTriangleScale = 0.2f;
            int hiScoreTitleSpacing = 20;
            string hiScoreTitleFullString = "Hi Scores - " + Allegory.gameModes[hiScoresPage];
            int hiScoreTitleSize = (int)FontManager.hiScoreTitleFont.MeasureString(hiScoreTitleFormatString).X;
            float centeredHiScoreTitleWidth = hiScoreTitleSize + FontManager.ControllerFont.MeasureString("-").X * hiScoreSpacerTriangleScale * 2 + hiScoreTitleSpacing;
            
            int xPosition = (int)(Allegory.safeArea.Center.X - centeredHiScoreTitleWidth / 2);
            int xHiScorePosition = xPosition;

            spriteBatch.DrawString(FontManager.ControllerFont, "-", new Vector2(xPosition, yPosition - 7), Color.White, 0.0f,
                                   Vector2.Zero, hiScoreSpacerTriangleScale, SpriteEffects.None, 0f);
            xPosition += (int)(FontManager.ControllerFont.MeasureString("-").X * hiScoreSpacerTriangleScale + hiScoreTitleSpacing/2);
            spriteBatch.DrawString(FontManager.hiScoreTitleFont, hiScoreTitleFullString,
                                   new Vector2(Allegory.safeArea.Center.X - FontManager.hiScoreTitleFont.MeasureString(hiScoreTitleFullString).X / 2, yPosition), 
                                   ImageManager.hiScoreTitleColor);
            xPosition += hiScoreTitleSize + hiScoreTitleSpacing / 2;
            spriteBatch.DrawString(FontManager.ControllerFont, "*", new Vector2(xPosition, yPosition - 7), Color.White, 0.0f,
                                   Vector2.Zero, hiScoreSpacerTriangleScale, SpriteEffects.None, 0f);

            xPosition = xHiScorePosition;
            // The row block starts one title line plus 3 pixels below the heading, aligned to the
            // left glyph's x.
            yPosition += (int)FontManager.hiScoreTitleFont.MeasureString("W").Y +3;

            int order = 0;

            // The loop covers exactly HI_SCORES_PER_GAME_MODE slots, starting at the offset
            // ScoreManager gives for this page in the shared score arrays.
            for (int i = ScoreManager.getHiScoreOffset(hiScoresPage); i <
                        ScoreManager.getHiScoreOffset(hiScoresPage) + ScoreManager.HI_SCORES_PER_GAME_MODE; i++)
            {
                // Example: rank 1, score 4520, name "Bob" gives "1 - 0004520 Bob". PadRight(10)
                // makes Substring(0, 10) safe for short names, and longer names are cut to 10
                // characters.
                string hiScoreString = (order + 1).ToString() + " - " +
                                       StorageManager.highScoreData.Score[i].ToString().PadLeft(7, '0') + " " +
                                       StorageManager.highScoreData.PlayerName[i].PadRight(10, ' ').Substring(0, 10).Trim();

                spriteBatch.DrawString(FontManager.hiScoreFont, hiScoreString, 
                                       new Vector2(xPosition, yPosition + (FontManager.hiScoreFont.MeasureString("W").Y + 4) * order), 
                                       ImageManager.hiScoreColor);

                // The "new !" tag appears only when the slot's position within its page matches
                // the new score's position and the page is that score's game mode.
                if (i % ScoreManager.HI_SCORES_PER_GAME_MODE == ScoreManager.newHiScorePosition &&
                    hiScoresPage == ScoreManager.newHiScoreGameMode)
                {
                    spriteBatch.DrawString(FontManager.hiScoreFont, newHiScoreString,
                                           new Vector2(xPosition + FontManager.hiScoreFont.MeasureString(hiScoreString).X + 5,
                                                       yPosition + (FontManager.hiScoreFont.MeasureString("W").Y + 4) * order),
                                           ImageManager.newHiScoreColor);
                }
                order++;
            }
        }

        /// <summary>
        /// Lays the entries out in one row centered on the safe area. The first pass adds up each
        /// entry's width (35 + arrow space - 10 + text width) so the start x can be centered. The
        /// second pass walks the same amounts: 35 to the marker, then the arrow space less 10 to
        /// the text, then the text width.
        /// </summary>
        public void drawMenu(int yStart)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            const int textSpacing = -10;
            int arrowSpacing = (int)(ImageManager.TargetBitmap.Width * 0.8f);
            string[] menuToUse;

            if (Guide.IsTrialMode)
            {
                menuToUse = menuVoicesTrial;
            }
            else
            {
                menuToUse = menuVoices;
            }

            int totalLineLength = 0;
            
            for (int i=0; i < menuToUse.Length; i++)
            {
                totalLineLength += (int)(FontManager.mainMenuFont.MeasureString(menuToUse[i]).X + textSpacing + 35 + arrowSpacing);
            }
            
            int xPosition = Allegory.safeArea.Center.X - totalLineLength / 2;
            int yPosition = yStart;

            for (int i = 0; i < menuToUse.Length; i++)
            {
                xPosition += 35;
                
                if (i == selectedVoice)
                {
                    // The marker rotates about its own center at 0.8 scale and uses the fading
                    // alpha, so it fades in at the new entry after each move.
                    spriteBatch.Draw(ImageManager.FollowerBitmap, new Vector2(xPosition, yPosition + 12), null,
                                         new Color(Color.White, selectedVoiceAlpha),
                                         rotation / 100 * MathHelper.TwoPi,
                                         new Vector2(ImageManager.FollowerBitmap.Width / 2,
                                         ImageManager.FollowerBitmap.Height / 2), 
                                         0.8f, SpriteEffects.None, 0f);
                }
                
                xPosition += arrowSpacing + textSpacing;
                spriteBatch.DrawString(FontManager.mainMenuFont, menuToUse[i], new Vector2(xPosition, yPosition), 
                                       selectedVoice == i ? new Color(48, 255, 200) : new Color(50, 50, 50));
                xPosition += (int)FontManager.mainMenuFont.MeasureString(menuToUse[i]).X;
            }
        }
        #endregion

        #region purchase functions
        public void purchase(PlayerIndex playerIndex)
        {
            try
            {
                // Checks in order: signed in to Xbox LIVE, then the purchase privilege, and only
                // then opens the Marketplace for that controller.
                if (!Gamer.SignedInGamers[playerIndex].IsSignedInToLive)
                {
                    ScreenManager.AddScreen(new NoticeScreen(pleaseSignInString), playerIndex);
                }
                else if (!(Gamer.SignedInGamers[playerIndex]).Privileges.AllowPurchaseContent)
                {
                    ScreenManager.AddScreen(new NoticeScreen(allowedMessage), playerIndex);
                }
                else
                {
                    Guide.ShowMarketplace(playerIndex);
                }
            }
            catch
            {
                // Any exception from these checks or from opening the Marketplace shows the same
                // sign-in notice.
                ScreenManager.AddScreen(new NoticeScreen(pleaseSignInString), playerIndex);
            }
        }
        #endregion
    }
}
