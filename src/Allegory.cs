using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace Allegory
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>

    public class Allegory : Microsoft.Xna.Framework.Game
    {
        public const int SCREEN_WIDTH = 1280;
        public const int SCREEN_HEIGHT = 720;
       

        private const float SAFE_AREA_RATIO = 0.8f;

        /// <summary>
        /// This is the 1280x720 screen scaled by 0.8 and centred: 1024x576 at an offset of about
        /// 127,71.
        /// </summary>
        public static Rectangle safeArea = new Rectangle( 
           127, 71, 1024, 576);




        /// <summary>
        /// InstructionScreen indexes 0 to 4 into this array, so the order has to match the mode
        /// descriptions there.
        /// </summary>
        public static string[] gameModes = new string[] { "Beginner", "Moderate", "Faster", "Guideless", "Ultimate" };

        public static string[] shieldSpeed = new string[] { "Low", "Medium", "High" };

        public static string[] shieldFriction = new string[] { "Low", "Medium", "High" };


        public static int MAX_TRIAL_LEVEL = 1;




        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private SpriteFont loadingFont;
        private gameState state;
        private IAsyncResult deviceSelectionResult;
        private string loadingString = "Loading...";
        private bool disconnectedDevice;


        /// <summary>
        /// Startup steps: open the device selector, wait for it to complete, then run the game
        /// while watching for a disconnect.
        /// </summary>
        private enum gameState
        {
            
            deviceSelectionOpen, deviceSelectionChoose, deviceSelectionClosed, deviceSelectionAfter

        }

        private ScreenManager screenManager;
 

        public Allegory()
        {
            state = gameState.deviceSelectionOpen;
            disconnectedDevice = false;
            graphics = new GraphicsDeviceManager(this);

            
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = SCREEN_WIDTH;
            graphics.PreferredBackBufferHeight = SCREEN_HEIGHT;
            AudioManager.initialize();
         }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            Components.Add(new GamerServicesComponent(this));
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            loadingFont = Content.Load<SpriteFont>("Font/boombox17");
            
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            AudioManager.update();
            
            // The selector cannot be opened while the Guide is showing; on failure the state stays
            // at open so the next frame tries again.
            if (!Guide.IsVisible && state == gameState.deviceSelectionOpen)
            {
                try
                {
                      deviceSelectionResult =
                     Guide.BeginShowStorageDeviceSelector(null, null);
                    state = gameState.deviceSelectionChoose;
                 }
                catch
                {
                    state = gameState.deviceSelectionOpen;

                }

            }
            else if (state == gameState.deviceSelectionChoose)
            {

                // Screens are created only after a device is chosen, because settings such as the
                // volumes are loaded from storage first.
                if (deviceSelectionResult.IsCompleted)
                {
                    state = gameState.deviceSelectionAfter;
                    StorageManager.initialize(Guide.EndShowStorageDeviceSelector(deviceSelectionResult));
                    AudioManager.updateFXVolume(StorageManager.settings.fxVolume);
                    AudioManager.updateMusicVolume(StorageManager.settings.musicVolume);
                    screenManager = new ScreenManager(this);
                    Components.Add(screenManager);


                    screenManager.AddScreen(new TitleScreen(), null);

                }
 

            }

            else if (state == gameState.deviceSelectionAfter)
            {
                // Warns only once; after that saving is turned off, so the notice does not stack
                // on every frame.
                if ((StorageManager.storageDevice != null) && !StorageManager.storageDevice.IsConnected)
                {
                    if (!disconnectedDevice)
                    {
                        string[] reason = new string[] { "The selected device has been disconnected.",
                                                         "The game will continue without saving to the device."};

                        screenManager.AddScreen(new NoticeScreen(reason), null);
                        disconnectedDevice = true;
                        StorageManager.useDevice = false;

                    }


                }


            }
            base.Update(gameTime);
        }

        

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            

            spriteBatch.Begin();
            // The loading text is drawn every frame under the screen components, which cover it
            // once they draw.
            spriteBatch.DrawString(loadingFont, loadingString, new Vector2(safeArea.Center.X - loadingFont.MeasureString(loadingString).X / 2, safeArea.Center.Y), Color.White);


            spriteBatch.End();


            base.Draw(gameTime);
        }
    }




    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (Allegory game = new Allegory())
            {
                game.Run();
            }
        }
    }
}
