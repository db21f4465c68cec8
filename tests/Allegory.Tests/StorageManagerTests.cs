/*
 * Exercises StorageManager's saving and loading of settings and of the high score table, and the
 * name entry that follows a new high score. StorageManager and ScoreManager keep their state in
 * static fields, so the constructor gives each test a fresh storage folder and resets the dialog
 * state, game mode 2 and an empty player name. SaveHighScore supplies the typed name through
 * Console input and polls until the keyboard dialog is no longer open, after which each test
 * checks the table, the rank and the dialog state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Allegory.Tests
{
    public class StorageManagerTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        readonly string storage = GameRun.NewStorage();

        public StorageManagerTests()
        {
            StorageManager.initialize(new StorageDevice(storage));
            StorageManager.state = StorageManager.dialogState.none;
            // Game mode 2 selects the block of the table a score enters; the asserts below show
            // that block starting at index 16.
            StorageManager.settings.gameMode = 2;
            ScoreManager.playerName = "";
        }

        /// <summary>
        /// Saves a score with the name typed on the keyboard stand-in, and waits for the entry.
        /// </summary>
        static void SaveHighScore(int score, string typed)
        {
            ScoreManager.score = score;
            Console.SetIn(new StringReader(typed));
            StorageManager.SaveHighScore(PlayerIndex.One);
            Stopwatch watch = Stopwatch.StartNew();
            // The state is polled every 10 ms, and the wait is capped at five seconds so a dialog
            // that never closes cannot hang the test.
            while (StorageManager.state == StorageManager.dialogState.keyboardOpen && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(10);
        }

        [Fact]
        public void SettingsAndTheTableAreWrittenAndReadBack()
        {
            StorageManager.settings.musicVolume = 2;
            StorageManager.settings.shieldFriction = 0;
            StorageManager.SaveSettings();
            // On a fresh folder 45000 beats every mode-2 entry, so it lands in the block's first
            // slot, index 16.
            SaveHighScore(45000, "Alice\n");

            // Initializing again with the same folder reloads both files, so the asserts below see
            // what was stored on disk.
            StorageManager.initialize(new StorageDevice(storage));

            Assert.Equal(2, StorageManager.settings.musicVolume);
            Assert.Equal(0, StorageManager.settings.shieldFriction);
            Assert.Equal(2, StorageManager.settings.gameMode);
            Assert.Equal(45000, StorageManager.highScoreData.Score[16]);
            Assert.Equal("Alice", StorageManager.highScoreData.PlayerName[16]);

            // Without a device the defaults stand and nothing is written.
            StorageManager.initialize(null);
            Assert.Equal(new Settings().musicVolume, StorageManager.settings.musicVolume);
            Assert.Equal(new HighScoreData().Score, StorageManager.highScoreData.Score);
            // With no device, saving must return without throwing.
            StorageManager.SaveSettings();
        }

        [Fact]
        public void ANewScoreGoesInAtItsRankAndTheRestMoveDown()
        {
            // A copy is kept so the table after the save can be compared entry by entry with the
            // one before.
            int[] before = (int[])StorageManager.highScoreData.Score.Clone();

            // 27000 ranks fourth in the default mode-2 block, rank 3, which is index 16 + 3 = 19
            // in the whole table.
            SaveHighScore(27000, "Bob 2\n");

            Assert.Equal(StorageManager.dialogState.confirmed, StorageManager.state);
            // scoreIndex and newHiScorePosition both hold the rank within the mode's block, not
            // the index in the whole table.
            Assert.Equal(3, StorageManager.scoreIndex);
            Assert.Equal(3, ScoreManager.newHiScorePosition);
            Assert.Equal(2, ScoreManager.newHiScoreGameMode);
            Assert.Equal("Bob 2", ScoreManager.playerName);
            int[] after = StorageManager.highScoreData.Score;
            // The block spans indexes 16 to 23: the three higher entries stay, entries 19 to 22
            // move down to 20 to 23, the old lowest at 23 drops out, and the other modes' entries
            // at 0 to 15 and from 24 on are untouched.
            Assert.Equal(before[16..19], after[16..19]);
            Assert.Equal(27000, after[19]);
            Assert.Equal(before[19..23], after[20..24]);
            Assert.Equal(before[0..16], after[0..16]);
            Assert.Equal(before[24..], after[24..]);
        }

        [Fact]
        public void ANameWithOtherCharactersIsRefused()
        {
            int[] before = (int[])StorageManager.highScoreData.Score.Clone();

            // The "!" is outside the allowed characters, so the state becomes displayNotAllowed
            // and the table is left exactly as it was.
            SaveHighScore(50000, "Bob!\n");

            Assert.Equal(StorageManager.dialogState.displayNotAllowed, StorageManager.state);
            Assert.Equal(before, StorageManager.highScoreData.Score);
        }

        [Fact]
        public void AScoreBelowTheTableAsksForNoName()
        {
            // 100 ranks below every mode-2 entry, so scoreIndex is -1, no keyboard is shown and
            // the dialog state stays none.
            SaveHighScore(100, "Carol\n");

            Assert.Equal(-1, StorageManager.scoreIndex);
            Assert.Equal(StorageManager.dialogState.none, StorageManager.state);
            Assert.False(Guide.IsVisible);
        }
    }
}
