using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Allegory.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsThroughTheDeviceSelectionToTheTitleScreen()
        {
            string storage = GameRun.NewStorage();
            StorageManager.initialize(new StorageDevice(storage));
            StorageManager.settings.fxVolume = 3;
            StorageManager.settings.musicVolume = 6;
            StorageManager.SaveSettings();
            StorageManager.settings = new Settings();

            Assert.True(GameRun.Play(storage, game => Start(game)));
        }

        IEnumerable<int> Start(Allegory game)
        {
            foreach (int frames in GameRun.UntilTitle(game)) yield return frames;

            Assert.True(StorageManager.storageDevice.IsConnected);
            Assert.Equal(3, StorageManager.settings.fxVolume);
            AudioEngine engine = GameRun.Field<AudioEngine>(typeof(AudioManager), "audioEngine");
            Assert.Equal(3, engine.GetGlobalVariable("FXVolume"));
            Assert.Equal(6, engine.GetGlobalVariable("MusicVolume"));
            Assert.IsType<TitleScreen>(Assert.Single(GameRun.Screens(game)));
            Assert.True(GameRun.Field<Cue>(typeof(AudioManager), "titleCue").IsPlaying);
            yield return 30;
        }
    }
}
