using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Allegory
{
    /// <summary>
    /// The player's settings, saved on the storage device. The volumes, the vibration and the
    /// background effect run 0..10; shieldSpeed and shieldFriction index Allegory.shieldSpeed and
    /// Allegory.shieldFriction, gameMode indexes Allegory.gameModes.
    /// </summary>
    public class Settings
    {
        public int fxVolume = 8;
        public int musicVolume = 8;
        public int vibrationIntensity = 5;
        public int bgEffect = 5;
        public int shieldSpeed = 1;
        public int shieldFriction = 1;
        public int gameMode = 0;
    }

    /// <summary>
    /// The high-score table: HI_SCORES_PER_GAME_MODE entries for each game mode, in the block at
    /// ScoreManager.getHiScoreOffset(mode), best first.
    /// </summary>
    public class HighScoreData
    {
        public int[] Score;
        public string[] PlayerName;

        public HighScoreData()
        {
            int count = ScoreManager.HI_SCORES_PER_GAME_MODE * Allegory.gameModes.Length;
            Score = new int[count];
            PlayerName = new string[count];
            for (int i = 0; i < count; i++)
            {
                Score[i] = (ScoreManager.HI_SCORES_PER_GAME_MODE - i % ScoreManager.HI_SCORES_PER_GAME_MODE) * 5000;
                PlayerName[i] = "Allegory";
            }
        }
    }

    /// <summary>
    /// Loads and saves the settings and the high-score table on the chosen storage device, and
    /// runs the entry of a new high score.
    /// </summary>
    internal static class StorageManager
    {
        const string containerName = "Allegory";
        const string settingsFileName = "settings.xml";
        const string highScoreFileName = "highscores.xml";

        /// <summary>
        /// Where GameplayScreen stands in the entry of a new high score.
        /// </summary>
        public enum dialogState { none, keyboardOpen, confirmed, displayNotAllowed, waitForNotAllowed, notAllowedClosed }

        public static StorageDevice storageDevice;
        /// <summary>
        /// Nothing is written while this is false: no device was chosen, or it went away.
        /// </summary>
        public static bool useDevice;
        public static Settings settings = new Settings();
        public static HighScoreData highScoreData = new HighScoreData();
        public static dialogState state = dialogState.none;
        /// <summary>
        /// The rank of ScoreManager.score in the table of the game mode played, -1 for none.
        /// </summary>
        public static int scoreIndex = -1;

        public static void initialize(StorageDevice device)
        {
            storageDevice = device;
            useDevice = device != null && device.IsConnected;
            settings = load<Settings>(settingsFileName) ?? new Settings();
            highScoreData = load<HighScoreData>(highScoreFileName) ?? new HighScoreData();
        }

        public static void SaveSettings()
        {
            save(settingsFileName, settings);
        }

        /// <summary>
        /// Ranks ScoreManager.score in the table of the game mode played and, where it enters,
        /// asks for the player's name. A call while the Guide is visible changes nothing, so the
        /// next call tries again.
        /// </summary>
        public static void SaveHighScore(PlayerIndex playerIndex)
        {
            int offset = ScoreManager.getHiScoreOffset(settings.gameMode);
            scoreIndex = -1;
            for (int i = 0; i < ScoreManager.HI_SCORES_PER_GAME_MODE; i++)
            {
                if (ScoreManager.score > highScoreData.Score[offset + i])
                {
                    scoreIndex = i;
                    break;
                }
            }
            if (scoreIndex == -1 || Guide.IsVisible)
                return;

            state = dialogState.keyboardOpen;
            Guide.BeginShowKeyboardInput(playerIndex, "New high score!",
                "Enter your name (letters, numbers and spaces)", ScoreManager.playerName, nameEntered, null);
        }

        /// <summary>
        /// A cancelled entry leaves the table as it is; a name with other characters than
        /// letters, numbers and spaces is refused.
        /// </summary>
        static void nameEntered(IAsyncResult result)
        {
            string name = Guide.EndShowKeyboardInput(result);
            if (name == null)
            {
                state = dialogState.confirmed;
                return;
            }
            if (!name.All(c => char.IsAsciiLetterOrDigit(c) || c == ' '))
            {
                state = dialogState.displayNotAllowed;
                return;
            }

            int offset = ScoreManager.getHiScoreOffset(settings.gameMode);
            for (int i = ScoreManager.HI_SCORES_PER_GAME_MODE - 1; i > scoreIndex; i--)
            {
                highScoreData.Score[offset + i] = highScoreData.Score[offset + i - 1];
                highScoreData.PlayerName[offset + i] = highScoreData.PlayerName[offset + i - 1];
            }
            highScoreData.Score[offset + scoreIndex] = ScoreManager.score;
            highScoreData.PlayerName[offset + scoreIndex] = name;
            ScoreManager.newHiScorePosition = scoreIndex;
            ScoreManager.newHiScoreGameMode = settings.gameMode;
            ScoreManager.playerName = name;
            save(highScoreFileName, highScoreData);
            state = dialogState.confirmed;
        }

        static T load<T>(string fileName) where T : class
        {
            if (!useDevice)
                return null;
            using (StorageContainer container = storageDevice.OpenContainer(containerName))
            {
                string path = Path.Combine(container.Path, fileName);
                if (!File.Exists(path))
                    return null;
                using (FileStream stream = File.OpenRead(path))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
        }

        static void save<T>(string fileName, T data)
        {
            if (!useDevice)
                return;
            using (StorageContainer container = storageDevice.OpenContainer(containerName))
            {
                using (FileStream stream = File.Create(Path.Combine(container.Path, fileName)))
                {
                    new XmlSerializer(typeof(T)).Serialize(stream, data);
                }
            }
        }
    }
}
