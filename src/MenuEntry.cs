namespace Allegory
{
    #region Using Statements

    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    #endregion

    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    class MenuEntry
    {
        #region Properties

        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // Nothing is raised when no handler is attached, so an entry with no subscribers is
            // simply inert.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }


        /// <summary>
        /// Event raised when the menu entry is left.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Decreased;

        /// <summary>
        /// Method for raising the Decreased event.
        /// </summary>
        protected internal virtual void OnDecreaseEntry(PlayerIndex playerIndex)
        {
            // Raised separately from Selected so a menu can treat a left press differently from
            // choosing the entry.
            if (Decreased != null)
                Decreased(this, new PlayerIndexEventArgs(playerIndex));
        }

        #endregion

        #region Fields

        string text;

        /// <summary>
        /// Tracks a fading selection effect on the entry.
        /// </summary>
        /// <remarks>
        /// The entries transition out of the selection effect when they are deselected.
        /// </remarks>
        float selectionFade;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // The fade moves a quarter of the full range per tenth of a second, so a full fade in
            // or out takes 0.25 s; at 60 fps each frame adds about 0.067.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;
            // The value is clamped to the range 0 to 1 in both directions, so a long frame can
            // never overshoot it.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }


        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position,
                                 bool isSelected, bool isPreviouslySelected, byte selectedAlpha, GameTime gameTime)
        {
            // Modify the alpha to fade text out during transitions.
            Color color = isSelected ? ImageManager.menuEntrySelectedColor : ImageManager.menuEntryColor;
            // Only the alpha is replaced, so the selected and normal colours keep their RGB while
            // the whole entry fades with the screen transition.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;

            // draw an arrow on selected items
            Vector2 origin = new Vector2(0, FontManager.menuEntryFont.LineSpacing / 2);
           
            if (isSelected)
            {
                // The left arrow sits 5 pixels before the text, offset upward to line up with the
                // centred text.
                spriteBatch.Draw(ImageManager.ArrowBitmap, new Vector2(position.X - 5 - ImageManager.ArrowBitmap.Width, position.Y -11), new Color(Color.White, selectedAlpha));


                // The right arrow is rotated by Pi around its top-left corner, so it is drawn past
                // the text end by its own width plus 6 and lands pointing back at the entry.
                spriteBatch.Draw(ImageManager.ArrowBitmap, new Vector2(position.X +
                    FontManager.menuEntryFont.MeasureString(text).X + ImageManager.ArrowBitmap.Width + 6, position.Y + 13),
                    null, new Color(Color.White, selectedAlpha), MathHelper.Pi, Vector2.Zero, 1, SpriteEffects.None, 0);
            }

             spriteBatch.DrawString(FontManager.menuEntryFont, text, position, color, 0,
                                   origin, 1, SpriteEffects.None, 0);
        }


        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // Height follows the font's line spacing, so menus lay out entries one line apart.
            return FontManager.menuEntryFont.LineSpacing;
        }


        #endregion
    }
}
