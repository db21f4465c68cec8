#region File Description
//-----------------------------------------------------------------------------
// ScreenManager.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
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
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Private fields
        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        SpriteBatch spriteBatch;

        /// <summary>
        /// True if the screen manager has been initialized.
        /// </summary>
        bool isInitialized;

        /// <summary>
        /// If true, the manager prints out a list of all the screens
        /// each time it is updated.  This can be useful for making sure
        /// everything is being added and removed at the right times.
        /// </summary>
        bool traceEnabled;

        /// <summary>
        /// The list of screens currently activated
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();

        /// <summary>
        /// The list of screens to be updated
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();
        #endregion

        #region Public fields
        /// <summary>
        /// The shared batch stays null until LoadContent runs, so screens must not draw before
        /// then.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        private InputState input = new InputState();
        #endregion

        #region Initialization
        public ScreenManager(Game game)
            : base(game)
        {
            
        }

        /// <summary>
        /// In XNA the DrawableGameComponent base Initialize calls LoadContent, so screens already
        /// on the list load there. Once the flag is set, AddScreen and RemoveScreen load and unload
        /// content themselves.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }


        protected override void LoadContent()
        {
            ContentManager content = Game.Content;
            // There are ten level images and ten enemy images, loaded as Images/0 to Images/9 and
            // Images/enemy0 to Images/enemy9. The count must match the assets in the content
            // project.
            Texture2D[] levelBitmaps = new Texture2D[10];
            Texture2D[] enemyBitmaps = new Texture2D[10];

            spriteBatch = new SpriteBatch(GraphicsDevice);

            for (int i = 0; i < 10; ++i)
            {
                levelBitmaps[i] = content.Load<Texture2D>("Images/" + i);
                enemyBitmaps[i] = content.Load<Texture2D>("Images/enemy" + i);
            }

            // The shared font and image holders are filled before any screen loads, so screen
            // content and drawing can read them.
            FontManager.init(
                content.Load<SpriteFont>("Font/xboxControllerSpriteFont"),
                content.Load<SpriteFont>("Font/modeNine15"),
                content.Load<SpriteFont>("Font/boombox14"),
                content.Load<SpriteFont>("Font/boombox60"), 
                content.Load<SpriteFont>("Font/boombox17"), 
                content.Load<SpriteFont>("Font/modeNine17"));

            ImageManager.init(
                levelBitmaps,
                content.Load<Texture2D>("Images/title"),
                content.Load<Texture2D>("Images/blank"),
                content.Load<Texture2D>("Images/follower"),
                content.Load<Texture2D>("Images/target"),
                enemyBitmaps,
                content.Load<Texture2D>("Images/shield"),
                content.Load<Effect>("fx/bgEffect"),
                content.Load<Texture2D>("Images/arrow"),
                content.Load<Texture2D>("Images/logo"));

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                // Screens added before initialization had no content loaded by AddScreen, so they
                // load here.
                screen.LoadContent();
            }
        }
        

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }
        

        #endregion

        #region Update and Draw


        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            input.Update();
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // When the game window is inactive, start as if another screen had focus, so no screen
            // gets input this frame.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                // The last list entry is the topmost screen, so screens update from top to bottom.
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                // Only a screen that is transitioning on or active can take input or cover the
                // screens below. Other states pass both flags on unchanged.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);
                        // Only one screen receives input per frame.
                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();

            
        }


        /// <summary>
        /// Prints a list of all the screens, for debugging.
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            // Names are listed from the bottom of the stack to the top.
            System.Diagnostics.Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }


        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Screens draw from bottom to top, so later screens paint over earlier ones.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            // Appending puts the screen on top. A screen added during Update is not in the copy
            // for this frame, so it first updates on the next frame.
            screens.Add(screen);
        }


        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Dropping it from the pending copy as well stops a screen removed during Update from
            // being updated later in the same frame.
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            // This opens and closes its own Begin/End on the shared batch, so call it outside any
            // other Begin/End pair.
            spriteBatch.Begin();

            spriteBatch.Draw(ImageManager.BlankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color(0, 0, 0, (int)(byte)alpha));

            spriteBatch.End();
        }


        /// <summary>
        /// Draws the specified text string in the specified font at the specified position, with a
        /// 1-pixel thick black border.
        /// </summary>
        /// <param name="font">Font to draw text in.</param>
        /// <param name="message">Text to draw.</param>
        /// <param name="position">Position to draw at.</param>
        /// <param name="color">Color to draw the text.</param>
        public void DrawBorderString(SpriteFont font, string message, Vector2 position, Color color)
        {
            // This could be faster if we wrote our own font rendering system.

            spriteBatch.DrawString(font, message, new Vector2(position.X - 1, position.Y), Color.Black);
            // Together with the copy one pixel left, these finish a black outline one pixel right,
            // up and down. The caller must already have called Begin.
            spriteBatch.DrawString(font, message, new Vector2(position.X + 1, position.Y), Color.Black);
            spriteBatch.DrawString(font, message, new Vector2(position.X, position.Y - 1), Color.Black);
            spriteBatch.DrawString(font, message, new Vector2(position.X, position.Y + 1), Color.Black);
            // The coloured text is drawn last so it sits on top of the outline.
            spriteBatch.DrawString(font, message, position, color);

        }
        #endregion

    }
}
