/*
 * Menu with one entry per game mode plus Back; the saved game mode is passed to the base menu.
 * Picking a mode stores its index in the settings and saves them. It then either refuses with a
 * notice in trial mode (any mode but the first) or closes this menu and starts gameplay.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
namespace Allegory
{
    class GameModeScreen : MenuScreen
    {
        private TitleScreen titleScreen;
        /// <summary>
        /// Kept parallel to Allegory.gameModes, so an entry's position is its mode index.
        /// </summary>
        private MenuEntry[] gameModeEntries = new MenuEntry[Allegory.gameModes.Length];
        public GameModeScreen(TitleScreen titleScreen) : base("please select a game mode", false, StorageManager.settings.gameMode)
        {
            this.titleScreen = titleScreen;
            // Create our menu entries.
            for (int i = 0; i < Allegory.gameModes.Length; i++){
                gameModeEntries[i] = new MenuEntry(Allegory.gameModes[i]);
                gameModeEntries[i].Selected += gameModeSelected;
                MenuEntries.Add(gameModeEntries[i]);
            }
            MenuEntry back=new MenuEntry("Back");
            back.Selected += OnCancel;
            MenuEntries.Add(back);
        }

        /// <summary>
        /// Event handler for when a game mode menu entry is selected.
        /// </summary>
        void gameModeSelected(object sender, PlayerIndexEventArgs e)
        {
            // Only entries from gameModeEntries subscribe, so the loop matches the sender and
            // leaves index at its mode.
            int index = 0;
            for (; index < Allegory.gameModes.Length; index++)
            {
                if (sender == gameModeEntries[index])
                {
                    StorageManager.settings.gameMode = index;
                    break;
                }
            }
            // Saving happens before the trial check, so a locked mode chosen in trial still stays
            // saved.
            StorageManager.SaveSettings();
            // In trial mode only mode 0 may start.
            if (index > 0 && Guide.IsTrialMode)
            {
                            AudioManager.playFX("cannot");
                            ScreenManager.AddScreen(new NoticeScreen("Sorry, not available in trial mode"), ControllingPlayer);
            }
            else
            {
                AudioManager.stopGameMode();
                AudioManager.playFX("menuSelect");
                // The chosen mode index also selects the title screen's high-score page.
                titleScreen.HiScoresPage = index;
                ExitScreen();
                GameplayScreen gameplayScreen = new GameplayScreen();
                ScreenManager.AddScreen(gameplayScreen, ControllingPlayer);
                // setGeometry is called only after the gameplay screen has been added to the
                // manager.
                gameplayScreen.setGeometry();
            }
        }

        /// <summary>
        /// Event handler for when the Back menu entry is selected.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Adapts the Back entry's event signature to the overridden cancel.
            OnCancel(e.PlayerIndex);
        }
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Stops the mode music and goes back to title music before closing.
            AudioManager.stopGameMode();
            AudioManager.playFX("menuExit");
            AudioManager.playTitle();
            ExitScreen();
        }
    }
}
