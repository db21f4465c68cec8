/*
 * Drives the title menu of the running game with scripted pad presses and checks where each entry
 * leads: the menu row and high score pages wrapping, the options menu and its saving, the
 * instruction pages, the credits, the purchase notice, the quit prompt, and the game mode menu in
 * trial mode. Each fact hands an iterator to GameRun.Play on the test's own storage folder. Each
 * script first waits for the title with UntilTitle. It then alternates Press and Settle with
 * asserts on the top screen and on private fields read by reflection. The asserts show the title
 * entries as 0 start, 1 options, 2 how to play, 3 purchase, 4 credits and 5 quit.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Allegory.Tests.GameRun;

namespace Allegory.Tests
{
    public class TitleScreenTests
    {
        readonly string storage = GameRun.NewStorage();

        /// <summary>
        /// Only right presses are used, so reaching an entry depends on the cursor wrapping from 5
        /// back to 0; from entry 0, choosing entry 4 takes four presses. Settle runs after the A
        /// press, before the caller inspects the top screen.
        /// </summary>
        static IEnumerable<int> Choose(Allegory game, int entry)
        {
            TitleScreen title = (TitleScreen)GameRun.Top(game);
            while (GameRun.Field<int>(title, "selectedVoice") != entry)
                foreach (int frames in Press(Buttons.DPadRight)) yield return frames;
            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
        }

        [Fact]
        public void TheMenuRowAndTheHighScorePagesWrapAround()
        {
            Assert.True(GameRun.Play(storage, game => MenuRow(game)));
        }

        IEnumerable<int> MenuRow(Allegory game)
        {
            foreach (int frames in GameRun.UntilTitle(game)) yield return frames;
            TitleScreen title = (TitleScreen)GameRun.Top(game);

            // The cursor starts on entry 0; left from 0 wraps to the last entry, 5, and right from
            // 5 wraps back to 0.
            foreach (int frames in Press(Buttons.DPadLeft)) yield return frames;
            Assert.Equal(5, GameRun.Field<int>(title, "selectedVoice"));
            foreach (int frames in Press(Buttons.DPadRight)) yield return frames;
            Assert.Equal(0, GameRun.Field<int>(title, "selectedVoice"));
            foreach (int frames in Press(Buttons.DPadRight)) yield return frames;
            Assert.Equal(1, GameRun.Field<int>(title, "selectedVoice"));

            // The shoulder buttons turn the high score pages, which run from 0 to 4 and wrap both
            // ways: left from 0 gives 4, then right goes 4 to 0 to 1.
            foreach (int frames in Press(Buttons.LeftShoulder)) yield return frames;
            Assert.Equal(4, title.hiScoresPage);
            foreach (int frames in Press(Buttons.RightShoulder)) yield return frames;
            foreach (int frames in Press(Buttons.RightShoulder)) yield return frames;
            Assert.Equal(1, title.hiScoresPage);
        }

        [Fact]
        public void OptionsChangeTheValuesWithinTheirRangeAndBackSavesThem()
        {
            // The second run starts a new game on the same folder, so OptionsLoaded passes only if
            // leaving the options wrote the changed values to storage.
            Assert.True(GameRun.Play(storage, game => Options(game)));
            Assert.True(GameRun.Play(storage, game => OptionsLoaded(game)));
        }

        IEnumerable<int> Options(Allegory game)
        {
            foreach (int frames in GameRun.UntilTitle(game)) yield return frames;
            // The volumes are set in memory before the menu opens, so its labels are built from 9
            // and 1.
            StorageManager.settings.musicVolume = 9;
            StorageManager.settings.fxVolume = 1;
            foreach (int frames in Choose(game, 1)) yield return frames;
            OptionsMenuScreen options = Assert.IsType<OptionsMenuScreen>(GameRun.Top(game));
            Assert.Equal(new[] { "Music Volume: 9", "FX Volume: 1", "Vibration Intensity: 5", "Back" }, Entries(options));
            AudioEngine engine = GameRun.Field<AudioEngine>(typeof(AudioManager), "audioEngine");

            // A raises Music Volume: the first press takes 9 to 10, and the second leaves it at
            // 10, the top of its range.
            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in Press(Buttons.A)) yield return frames;
            Assert.Equal(10, StorageManager.settings.musicVolume);
            Assert.Equal("Music Volume: 10", Entries(options)[0]);
            // Each change also reaches the audio engine's global variable at once, not only the
            // settings.
            Assert.Equal(10, engine.GetGlobalVariable("MusicVolume"));

            foreach (int frames in Press(Buttons.DPadDown)) yield return frames;
            // X lowers FX Volume: 1 goes to 0, a second press leaves it at 0, and 0 is labelled
            // Off.
            foreach (int frames in Press(Buttons.X)) yield return frames;
            foreach (int frames in Press(Buttons.X)) yield return frames;
            Assert.Equal(0, StorageManager.settings.fxVolume);
            Assert.Equal("FX Volume: Off", Entries(options)[1]);
            Assert.Equal(0, engine.GetGlobalVariable("FXVolume"));

            foreach (int frames in Press(Buttons.DPadDown)) yield return frames;
            // Vibration Intensity starts at 5 on a fresh folder, so one A press shows 6.
            foreach (int frames in Press(Buttons.A)) yield return frames;
            Assert.Equal("Vibration Intensity: 6", Entries(options)[2]);

            // B leaves the options and saves them, which OptionsLoaded confirms, and the title
            // screen is left alone.
            foreach (int frames in Press(Buttons.B)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            Assert.IsType<TitleScreen>(Assert.Single(GameRun.Screens(game)));
        }

        IEnumerable<int> OptionsLoaded(Allegory game)
        {
            foreach (int frames in GameRun.UntilTitle(game)) yield return frames;
            // These values can only come from the file written when the first run left the
            // options.
            Assert.Equal(10, StorageManager.settings.musicVolume);
            Assert.Equal(0, StorageManager.settings.fxVolume);
            Assert.Equal(6, StorageManager.settings.vibrationIntensity);
        }

        [Fact]
        public void HowToPlayTurnsItsPagesAndCloses()
        {
            Assert.True(GameRun.Play(storage, game => HowToPlay(game)));
        }

        IEnumerable<int> HowToPlay(Allegory game)
        {
            foreach (int frames in GameRun.UntilTitle(game)) yield return frames;
            foreach (int frames in Choose(game, 2)) yield return frames;
            InstructionScreen instructions = Assert.IsType<InstructionScreen>(GameRun.Top(game));

            // Right and left turn the instruction pages from 0 to 1 and back.
            foreach (int frames in Press(Buttons.DPadRight)) yield return frames;
            Assert.Equal(1, GameRun.Field<int>(instructions, "page"));
            foreach (int frames in Press(Buttons.DPadLeft)) yield return frames;
            Assert.Equal(0, GameRun.Field<int>(instructions, "page"));

            // B closes the instructions and leaves the title screen alone.
            foreach (int frames in Press(Buttons.B)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            Assert.IsType<TitleScreen>(Assert.Single(GameRun.Screens(game)));
        }

        [Fact]
        public void CreditsClose()
        {
            Assert.True(GameRun.Play(storage, game => Credits(game)));
        }

        IEnumerable<int> Credits(Allegory game)
        {
            foreach (int frames in GameRun.UntilTitle(game)) yield return frames;
            foreach (int frames in Choose(game, 4)) yield return frames;
            Assert.IsType<CreditsScreen>(GameRun.Top(game));

            // A closes the credits and returns to the title screen alone.
            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            Assert.IsType<TitleScreen>(Assert.Single(GameRun.Screens(game)));
        }

        [Fact]
        public void PurchaseAsksToSignInFirst()
        {
            Assert.True(GameRun.Play(storage, game => Purchase(game)));
        }

        IEnumerable<int> Purchase(Allegory game)
        {
            foreach (int frames in GameRun.UntilTitle(game)) yield return frames;
            foreach (int frames in Choose(game, 3)) yield return frames;
            NoticeScreen notice = Assert.IsType<NoticeScreen>(GameRun.Top(game));
            // With no one signed in, the purchase entry opens a notice instead of a purchase, and
            // A closes it.
            Assert.Equal(new[] { "Please sign in to Xbox LIVE first!" }, GameRun.Field<string[]>(notice, "message"));

            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            Assert.IsType<TitleScreen>(Assert.Single(GameRun.Screens(game)));
        }

        [Fact]
        public void QuitAsksFirstThenBKeepsTheGameAndAEndsIt()
        {
            // Play is expected to return false for this script, whose last press ends the game;
            // the other scripts expect true.
            Assert.False(GameRun.Play(storage, game => Quit(game)));
        }

        IEnumerable<int> Quit(Allegory game)
        {
            foreach (int frames in GameRun.UntilTitle(game)) yield return frames;
            foreach (int frames in Choose(game, 5)) yield return frames;
            MessageBoxScreen box = Assert.IsType<MessageBoxScreen>(GameRun.Top(game));
            Assert.Equal("do you want to leave the game ?", GameRun.Field<string>(box, "message"));
            // B on the quit box keeps the game running and leaves the title screen alone.
            foreach (int frames in Press(Buttons.B)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            Assert.IsType<TitleScreen>(Assert.Single(GameRun.Screens(game)));

            // The Back button on the title opens the same quit box, and A then confirms it.
            foreach (int frames in Press(Buttons.Back)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            Assert.IsType<MessageBoxScreen>(GameRun.Top(game));
            foreach (int frames in Press(Buttons.A)) yield return frames;
            // The game has ended here: the script is not stepped any further.
            yield return 30;
        }

        [Fact]
        public void StartOpensTheGameModeMenuOnTheSavedModeAndOnlyBeginnerPlaysInTheTrial()
        {
            Assert.True(GameRun.Play(storage, game => Start(game)));
        }

        IEnumerable<int> Start(Allegory game)
        {
            foreach (int frames in GameRun.UntilTitle(game)) yield return frames;
            // The saved mode is set to 2 in memory, so the mode menu must open with entry 2
            // selected.
            StorageManager.settings.gameMode = 2;
            foreach (int frames in Choose(game, 0)) yield return frames;
            GameModeScreen modes = Assert.IsType<GameModeScreen>(GameRun.Top(game));
            // Opening the mode menu stops the title music, whose cue is then null, and plays the
            // mode menu cue.
            Assert.Null(Music("titleCue"));
            Assert.True(Music("gameModeCue").IsPlaying);
            Assert.Equal(2, GameRun.Field<int>(modes, "selectedEntry"));

            // Up moves to entry 1; choosing it in the trial opens a notice instead of starting
            // play, and closing that notice returns to the same GameModeScreen object.
            foreach (int frames in Press(Buttons.DPadUp)) yield return frames;
            Assert.Equal(1, GameRun.Field<int>(modes, "selectedEntry"));
            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            NoticeScreen notice = Assert.IsType<NoticeScreen>(GameRun.Top(game));
            Assert.Equal(new[] { "Sorry, not available in trial mode" }, GameRun.Field<string[]>(notice, "message"));
            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            Assert.Same(modes, GameRun.Top(game));

            // B leaves the mode menu, and the music switches back from the mode menu cue to the
            // title cue.
            foreach (int frames in Press(Buttons.B)) yield return frames;
            foreach (int frames in GameRun.Settle(game)) yield return frames;
            Assert.IsType<TitleScreen>(Assert.Single(GameRun.Screens(game)));
            Assert.Null(Music("gameModeCue"));
            Assert.True(Music("titleCue").IsPlaying);
        }
    }
}
