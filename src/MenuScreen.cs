#region File Description
//-----------------------------------------------------------------------------
// MenuScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Allegory
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Entries are laid out top to bottom in list order. Selection indexes into this list
        /// directly, so it must hold at least one entry before input arrives.
        /// </summary>
        List<MenuEntry> menuEntries = new List<MenuEntry>();
        int selectedEntry;
        string menuTitle;
        /// <summary>
        /// Passed to each entry's Draw along with selectedAlpha, so the entry that was just left
        /// can be drawn differently from the newly selected one.
        /// </summary>
        int previouslySelectedEntry;
        /// <summary>
        /// Starts at 0 and is reset to 0 on every move. Update then raises it toward 255.
        /// </summary>
        byte selectedAlpha;
        /// <summary>
        /// Chooses which hint line is drawn under the entries, and raises the minimum box width
        /// from 400 to 420.
        /// </summary>
        bool changeValues;

        #endregion

        #region Properties


        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }


        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle, bool changeValues, int selectedEntry)
        {
            this.menuTitle = menuTitle;
            this.changeValues = changeValues;
            this.selectedEntry = selectedEntry;
            // Starting equal to selectedEntry means no separate previous entry exists until the
            // first move.
            previouslySelectedEntry = selectedEntry;
            // Because the screen is a popup, ScreenManager.Update does not mark the screens
            // beneath it as covered, so they keep updating and drawing behind the box.
            IsPopup = true;
        }


        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Moving up from entry 0 wraps to the last entry. If up and down both fire in one
            // call, they cancel out: from 1, up gives 0 and down gives 1 again, leaving
            // previouslySelectedEntry at 0.
            if (input.IsMenuUp(ControllingPlayer))
            {
                AudioManager.playFX("menuvoice");
                previouslySelectedEntry = selectedEntry;
                selectedAlpha = 0;
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            // Moving down past the last entry wraps to 0. With three entries, 2 becomes 3 and then
            // wraps to 0.
            if (input.IsMenuDown(ControllingPlayer))
            {
                AudioManager.playFX("menuvoice");
                previouslySelectedEntry = selectedEntry;
                selectedAlpha = 0;
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }
            PlayerIndex playerIndex;

            // Only one action runs per call. Select takes precedence over a decrease, and a
            // decrease takes precedence over cancel. Whichever fires reports the player that
            // pressed it.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsVoiceDecreased(ControllingPlayer, out playerIndex))
            {
                OnDecreaseEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }


        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // Indexes by the selectedEntry field. HandleInput passes that same value as
            // entryIndex, so overrides may use either.
            menuEntries[selectedEntry].OnSelectEntry(playerIndex);
        }

        protected virtual void OnDecreaseEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[selectedEntry].OnDecreaseEntry(playerIndex);
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            // Uses ExitScreen rather than ScreenManager.RemoveScreen, so the screen is not removed
            // from the manager here.
            ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Matches the MenuEntry event signature so that derived menus can wire a back entry
            // straight to cancel.
            OnCancel(e.PlayerIndex);
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Rises in steps of 15 per update: 0, 15, …, 240, then 255, which is 17 updates. The
            // check above 240 clamps any value from 241 to 254 to 255, so the byte cannot wrap
            // past 255 (250 + 15 would otherwise become 9).
            if (selectedAlpha < 255)
            {
                if (selectedAlpha > 240)
                    selectedAlpha = 255;
                else
                    selectedAlpha += 15;
            }
            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // While the screen is inactive, no entry is told it is selected.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            int titleWidth = (int)FontManager.menuTitleFont.MeasureString(menuTitle).X;
            int width = 0;
            // Measures every entry to find the widest one.
            foreach (MenuEntry entry in menuEntries)
            {
                if ((int)FontManager.menuEntryFont.MeasureString(entry.Text).X > width)
                    width = (int)FontManager.menuEntryFont.MeasureString(entry.Text).X;
            }
            // Adds room for two arrow images plus 30 pixels. For example, a 200-wide entry with
            // 16-wide arrows gives 262.
            width += ImageManager.ArrowBitmap.Width * 2 + 30;

            // The box width is fixed by mode, raised to the widest entry with its arrows or to the
            // title width if larger, then padded by 28. For example, a 350-wide title and narrow
            // entries without value changes give 428.
            width = Math.Max(width, (changeValues)?420:400);
            width = (width > titleWidth) ? width : titleWidth;
            width += 28;
            // Reserves entry-line height plus 8 for every entry and for two more rows taken by the
            // hint lines, using the height of "A" as the line height. For example, a 60-high
            // title, 20-high lines and three entries give 60 + 40 + 28 × 5 − 3 = 237.
            int height = (int)(FontManager.menuTitleFont.MeasureString(menuTitle).Y + 40 +
                (FontManager.menuEntryFont.MeasureString("A").Y + 8) * (menuEntries.Count + 2) - 3);

            // Centres the box on the fixed point (640, 360) whatever the viewport size is.
            Rectangle rect = new Rectangle(640 - width / 2, 360 - height / 2, width, height);
            // The fade runs its own Begin and End on the shared SpriteBatch, so it must finish
            // before the Begin below. It darkens by two thirds of TransitionAlpha; for example,
            // 255 becomes 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            // Draw the menu background
            Color menuHintColor = ImageManager.hintColor;


            spriteBatch.Begin();

                // Stretches the blank texture over the box, tinted with the translucent dialog
                // colour.
                spriteBatch.Draw(ImageManager.BlankTexture, rect, ImageManager.dialogBGColor);
                // Draw menu title
                float y = rect.Top + 12;
                // DrawBorderString draws through the same shared SpriteBatch, so it has to run
                // inside this Begin/End pair.
                ScreenManager.DrawBorderString(FontManager.menuTitleFont, menuTitle, new Vector2(rect.Center.X - FontManager.menuTitleFont.MeasureString(menuTitle).X / 2, y), Color.Yellow);
                y += FontManager.menuTitleFont.MeasureString(menuTitle).Y + 25;

                // Draw each menu entry in turn.
                int i = 0;

                foreach (MenuEntry menuEntry in menuEntries)
                {

                    // Each entry is centred on its own measured width, and it receives the current
                    // fade value for its highlight.
                    menuEntry.Draw(this, new Vector2(rect.Center.X - FontManager.menuEntryFont.MeasureString(menuEntry.Text).X / 2, y), IsActive && (i == selectedEntry), IsActive && (i == previouslySelectedEntry), selectedAlpha, gameTime);
                    // Each line advances by that entry's own height plus 8. The box height, by
                    // contrast, was estimated from "A", so a taller entry text can overrun the
                    // box.
                    y += FontManager.menuEntryFont.MeasureString(menuEntry.Text).Y + 8;
                    i++;
                }
                // The spaces in the text are gaps for controller glyphs, which are drawn over them
                // from the controller font.
                string instr = "use    or   to select";
                spriteBatch.DrawString(FontManager.menuHintFont, instr, new Vector2(rect.Center.X - FontManager.menuHintFont.MeasureString(instr).X / 2, y), menuHintColor);
                // The glyphs sit at fixed pixel offsets (54 and 133) from the left edge of the
                // text, at scale 0.2, raised by 8. Changing the wording or the hint font needs
                // these offsets retuned by hand.
                spriteBatch.DrawString(FontManager.ControllerFont, "!", new Vector2(rect.Center.X - FontManager.menuHintFont.MeasureString(instr).X / 2 + 54, y - 8), Color.White, 0, Vector2.Zero, 0.2f, SpriteEffects.None, 0);
                spriteBatch.DrawString(FontManager.ControllerFont, " ", new Vector2(rect.Center.X - FontManager.menuHintFont.MeasureString(instr).X / 2 + 133, y - 8), Color.White, 0, Vector2.Zero, 0.2f, SpriteEffects.None, 0);

                y += FontManager.menuHintFont.MeasureString(instr).Y + 8;
                // Value-changing menus show two glyphs at scale 0.35, at offsets 80 and 146,
                // raised by 22 to line up with the smaller hint text.
                if (changeValues == true)
                {
                    instr = "press   or   to change value";
                    spriteBatch.DrawString(FontManager.menuHintFont, instr, new Vector2(rect.Center.X - FontManager.menuHintFont.MeasureString(instr).X / 2,
                        y), menuHintColor);

                    spriteBatch.DrawString(FontManager.ControllerFont, "&", new Vector2(rect.Center.X - FontManager.menuHintFont.MeasureString(instr).X / 2 + 80,
                        y - 22), Color.White, 0, Vector2.Zero,
                        0.35f, SpriteEffects.None, 0);

                    spriteBatch.DrawString(FontManager.ControllerFont, "'", new Vector2(rect.Center.X - FontManager.menuHintFont.MeasureString(instr).X / 2 + 88 + 58,
                        y - 22), Color.White, 0, Vector2.Zero,
                        0.35f, SpriteEffects.None, 0);
                }
                else
                {
                    // Other menus show a single glyph in the gap at offset 81.
                    instr = "press   to confirm";
                    spriteBatch.DrawString(FontManager.menuHintFont, instr, new Vector2(rect.Center.X - FontManager.menuHintFont.MeasureString(instr).X / 2, y), menuHintColor);
                    spriteBatch.DrawString(FontManager.ControllerFont, "'", new Vector2(rect.Center.X - FontManager.menuHintFont.MeasureString(instr).X / 2 + 81, y - 22), Color.White, 0, Vector2.Zero, 0.35f, SpriteEffects.None, 0);
                }
                // Ends the batch opened above, so all queued text and sprites are drawn here.
                spriteBatch.End();
        }


        #endregion
    }
}
