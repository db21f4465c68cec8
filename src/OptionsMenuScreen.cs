/*
 * Builds the options menu, whose setting entries treat Selected as "raise value" and Decreased as
 * "lower value". Each handler changes StorageManager.settings in place, clamps the value to its
 * range, pushes volume changes to AudioManager at once, and then calls SetMenuEntryText. That
 * method redraws every label and plays a sound only when a label actually changed. The screen
 * shows its gameplay-only entries, including Quit, only when it is given a gameplay screen.
 * Leaving through Back or cancel saves the settings. Quit asks for confirmation and then closes
 * this screen and the gameplay screen together.
 */
using Microsoft.Xna.Framework;

namespace Allegory
{
    #region Options Menu Screen
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various ways.
    /// </summary>
    class OptionsMenuScreen : MenuScreen
    {

        #region Private constants and members

        MenuEntry musicVolumeEntry;
        MenuEntry fxVolumeEntry;
        MenuEntry vibrationIntensityEntry;
        MenuEntry bgEffectEntry;
        MenuEntry backMenuEntry;
        MenuEntry howToPlayEntry;
        MenuEntry shieldSpeedEntry;
        MenuEntry shieldFrictionEntry;
        MenuEntry quitGameEntry;
        /// <summary>
        /// May be null; it decides which entries are added. It is dereferenced only in the quit
        /// confirmation, which can only be reached when it is non-null.
        /// </summary>
        GameScreen gameplayScreen;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen(GameScreen gameplayScreen)
            : base("Options",true,0)
        {
            // Entries start with empty text on purpose, so SetMenuEntryText can tell the first
            // fill from a later change and stay silent on the first call.
            musicVolumeEntry = new MenuEntry(string.Empty);
            fxVolumeEntry = new MenuEntry(string.Empty);
            vibrationIntensityEntry = new MenuEntry(string.Empty);
            shieldSpeedEntry = new MenuEntry(string.Empty);
            shieldFrictionEntry = new MenuEntry(string.Empty);
            bgEffectEntry = new MenuEntry(string.Empty);
            howToPlayEntry = new MenuEntry("How to Play");

            // Must run after all six value entries exist, because it reads and writes their Text.
            SetMenuEntryText();

            this.gameplayScreen = gameplayScreen;

            quitGameEntry = new MenuEntry("Quit");
            quitGameEntry.Selected += QuitGameMenuEntrySelected;


            backMenuEntry = new MenuEntry("Back");


            musicVolumeEntry.Selected += musicVolumeEntryIncrease;
            musicVolumeEntry.Decreased += musicVolumeEntryDecrease;

            fxVolumeEntry.Selected += fxVolumeEntryIncrease;
            fxVolumeEntry.Decreased += fxVolumeEntryDecrease;

            vibrationIntensityEntry.Selected += vibrationIntensityEntryIncrease;
            vibrationIntensityEntry.Decreased += vibrationIntensityEntryDecrease;

            bgEffectEntry.Selected += bgEffectEntryIncrease;
            bgEffectEntry.Decreased += bgEffectEntryDecrease;

            howToPlayEntry.Selected += howToPlayEntrySelected;

            shieldSpeedEntry.Selected += shieldSpeedEntryIncrease;
            shieldSpeedEntry.Decreased += shieldSpeedEntryDecrease;

            shieldFrictionEntry.Selected += shieldFrictionEntryIncrease;
            shieldFrictionEntry.Decreased += shieldFrictionEntryDecrease;

            // Back reuses the cancel path, so choosing Back and pressing cancel both save settings
            // before the screen closes.
            backMenuEntry.Selected += OnCancel;


            MenuEntries.Add(musicVolumeEntry);
            MenuEntries.Add(fxVolumeEntry);
            MenuEntries.Add(vibrationIntensityEntry);
            // Without a gameplay screen only music, FX, vibration and Back appear. The shield,
            // background and instructions entries and Quit are added only when a game is running.
            if (gameplayScreen != null)
            {
                MenuEntries.Add(shieldSpeedEntry);
                MenuEntries.Add(shieldFrictionEntry);
                MenuEntries.Add(bgEffectEntry);
                MenuEntries.Add(howToPlayEntry);
            }
            MenuEntries.Add(backMenuEntry);
            if (gameplayScreen != null)
            {
                MenuEntries.Add(quitGameEntry);
            }

        }

        /// <summary>
        /// Fills in the latest values for the options screen menu text.
        /// </summary>
        void SetMenuEntryText()
        {
            // Snapshots the old labels so the comparison below can detect whether any value really
            // changed.
            string tempMusicEntry=musicVolumeEntry.Text;
            string tempFXEntry=fxVolumeEntry.Text;
            string tempVibIntensityEntry=vibrationIntensityEntry.Text;
            string tempBGEntry=bgEffectEntry.Text;
            string tempShSpeedEntry=shieldSpeedEntry.Text;
            string tempShFrictEntry=shieldFrictionEntry.Text;

            // A zero value is shown as "Off", any other value as its number; for example
            // musicVolume 3 gives "Music Volume: 3".
            musicVolumeEntry.Text = "Music Volume: " + ((StorageManager.settings.musicVolume == 0) ? "Off" : StorageManager.settings.musicVolume.ToString());
            fxVolumeEntry.Text = "FX Volume: " + ((StorageManager.settings.fxVolume == 0) ? "Off" : StorageManager.settings.fxVolume.ToString());
            vibrationIntensityEntry.Text = "Vibration Intensity: " + ((StorageManager.settings.vibrationIntensity == 0) ? "Off" : StorageManager.settings.vibrationIntensity.ToString());
            bgEffectEntry.Text = "Background FX: " + ((StorageManager.settings.bgEffect == 0) ? "Off" : StorageManager.settings.bgEffect.ToString());
            // The shield settings are indexes into Allegory.shieldSpeed and
            // Allegory.shieldFriction, so the label shows the array element and not the index. The
            // increase handlers keep the index below Length.
            shieldSpeedEntry.Text = "Shield Speed: " + Allegory.shieldSpeed[StorageManager.settings.shieldSpeed];
            shieldFrictionEntry.Text = "Shield Friction: " + Allegory.shieldFriction[StorageManager.settings.shieldFriction];


            // The old music label is empty only on the first call from the constructor, so no
            // sound plays while the menu is being built. After that, a change in any of the six
            // labels plays "menuvalue" once.
            if (tempMusicEntry != string.Empty)
            {
                if (tempMusicEntry != musicVolumeEntry.Text ||
                    tempFXEntry != fxVolumeEntry.Text ||
                    tempVibIntensityEntry != vibrationIntensityEntry.Text ||
                    tempBGEntry !=bgEffectEntry.Text || 
                    tempShSpeedEntry != shieldSpeedEntry.Text ||
                    tempShFrictEntry != shieldFrictionEntry.Text)
                AudioManager.playFX("menuvalue");
            }
        }

        /// <summary>
        /// Background FX stays within 0 to 10. At either limit the handler does nothing, so no
        /// label changes and no sound plays.
        /// </summary>
        void bgEffectEntryDecrease(object sender, PlayerIndexEventArgs e)
        {

            if (StorageManager.settings.bgEffect > 0)
            {
                StorageManager.settings.bgEffect--;
                SetMenuEntryText();
            }
        }

        void bgEffectEntryIncrease(object sender, PlayerIndexEventArgs e)
        {
            if (StorageManager.settings.bgEffect < 10)
            {
                StorageManager.settings.bgEffect++;
                SetMenuEntryText();
            }

        }



        /// <summary>
        /// Music volume stays within 0 to 10. It is sent to AudioManager right away, so the change
        /// is heard before the settings are saved on exit.
        /// </summary>
        void musicVolumeEntryDecrease(object sender, PlayerIndexEventArgs e)
        {

            if (StorageManager.settings.musicVolume > 0)
            {
                StorageManager.settings.musicVolume--;
                AudioManager.updateMusicVolume(StorageManager.settings.musicVolume);
                SetMenuEntryText();
            }
        }

        void musicVolumeEntryIncrease(object sender, PlayerIndexEventArgs e)
        {
            if (StorageManager.settings.musicVolume < 10)
            {
                StorageManager.settings.musicVolume++;
                AudioManager.updateMusicVolume(StorageManager.settings.musicVolume);
                SetMenuEntryText();
            }

        }



        /// <summary>
        /// FX volume follows the same 0 to 10 clamp and pushes the new value to AudioManager
        /// immediately.
        /// </summary>
        void fxVolumeEntryDecrease(object sender, PlayerIndexEventArgs e)
        {

            if (StorageManager.settings.fxVolume > 0)
            {
                StorageManager.settings.fxVolume--;
                AudioManager.updateFXVolume(StorageManager.settings.fxVolume);
                SetMenuEntryText();
            }
        }

        void fxVolumeEntryIncrease(object sender, PlayerIndexEventArgs e)
        {
            if (StorageManager.settings.fxVolume < 10)
            {
                StorageManager.settings.fxVolume++;
                AudioManager.updateFXVolume(StorageManager.settings.fxVolume);
                SetMenuEntryText();
            }

        }


        /// <summary>
        /// Vibration intensity is clamped to 0 to 10 and only stored here; nothing in this file
        /// applies it to the controller.
        /// </summary>
        void vibrationIntensityEntryDecrease(object sender, PlayerIndexEventArgs e)
        {

            if (StorageManager.settings.vibrationIntensity > 0)
            {
                StorageManager.settings.vibrationIntensity--;
                SetMenuEntryText();
            }
        }

        void vibrationIntensityEntryIncrease(object sender, PlayerIndexEventArgs e)
        {
            if (StorageManager.settings.vibrationIntensity < 10)
            {
                StorageManager.settings.vibrationIntensity++;
                SetMenuEntryText();
            }

        }



        /// <summary>
        /// The upper limit comes from the array length; for example, with five speeds the index
        /// runs from 0 to 4, and increasing at 4 does nothing.
        /// </summary>
        void shieldSpeedEntryIncrease(object sender, PlayerIndexEventArgs e)
        {
            if (StorageManager.settings.shieldSpeed < (Allegory.shieldSpeed.Length -1))
            {
                StorageManager.settings.shieldSpeed++;
                SetMenuEntryText();
            }
        }

        void shieldSpeedEntryDecrease(object sender, PlayerIndexEventArgs e)
        {
            if (StorageManager.settings.shieldSpeed > 0)
            {
                StorageManager.settings.shieldSpeed--;
                SetMenuEntryText();
            }
        }
        /// <summary>
        /// Friction uses the same index scheme as shield speed, bounded by
        /// Allegory.shieldFriction.Length - 1.
        /// </summary>
        void shieldFrictionEntryIncrease(object sender, PlayerIndexEventArgs e)
        {
            if (StorageManager.settings.shieldFriction < (Allegory.shieldFriction.Length-1) )
            {
                StorageManager.settings.shieldFriction++;
                SetMenuEntryText();
            }
        }

        void shieldFrictionEntryDecrease(object sender, PlayerIndexEventArgs e)
        {
            if (StorageManager.settings.shieldFriction > 0)
            {
                StorageManager.settings.shieldFriction--;
                SetMenuEntryText();
            }
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Pushes the instructions screen on top of this one for the same controlling player,
        /// leaving the options menu underneath.
        /// </summary>
        void howToPlayEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            AudioManager.playFX("menuSelect");
            this.ScreenManager.AddScreen(new InstructionScreen(), ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the Quit menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            AudioManager.playFX("menuSelect");
            const string message = "Return to title screen ?";

            // Only Accepted is subscribed here, so this screen takes action only when the player
            // confirms.
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(message);

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Adapts the Back entry's event signature to the cancel override, so both routes share one
        /// exit path.
        /// </summary>
        protected void OnCancel(object sender,PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        /// <summary>
        /// When the user cancels
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            AudioManager.playFX("menuExit");
            // Settings are saved before the screen exits; this is the only place in this screen
            // where the changed values are persisted.
            StorageManager.SaveSettings();
            ExitScreen();
        }

        

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This transitions from the game
        /// back to the title screen.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Exits this screen and then the gameplay screen. gameplayScreen is non-null here
            // because the Quit entry is only added when one was given.
            AudioManager.playTitle();
            ExitScreen();
            gameplayScreen.ExitScreen();
        }
        #endregion




    }
    #endregion
}
