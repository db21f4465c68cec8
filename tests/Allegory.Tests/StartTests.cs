/*
 * Starts the game against a storage folder that already holds saved settings and runs it to the
 * title screen, then checks that the settings reached StorageManager and the audio engine, that
 * the title screen stands alone with its music playing, and that it draws the expected blended
 * colour. The fact prepares the folder before the game starts; GameRun.Play then steps the Start
 * iterator, and the first part of the script is GameRun.UntilTitle.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Allegory.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsThroughTheDeviceSelectionToTheTitleScreen()
        {
            // The volumes 3 and 6 are written to the new folder and the in-memory settings are
            // then reset to a fresh Settings, so the later asserts only pass if start-up loads the
            // file again.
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

            // After the device selection the chosen storage device is connected and the saved FX
            // volume of 3 is in the settings.
            Assert.True(StorageManager.storageDevice.IsConnected);
            Assert.Equal(3, StorageManager.settings.fxVolume);
            // The audio engine is read by reflection from a field on AudioManager, and its global
            // variables must carry both loaded volumes.
            AudioEngine engine = GameRun.Field<AudioEngine>(typeof(AudioManager), "audioEngine");
            Assert.Equal(3, engine.GetGlobalVariable("FXVolume"));
            Assert.Equal(6, engine.GetGlobalVariable("MusicVolume"));
            // Exactly one screen must remain, the title screen, and its title cue must be playing.
            Assert.IsType<TitleScreen>(Assert.Single(GameRun.Screens(game)));
            Assert.True(GameRun.Music("titleCue").IsPlaying);

            // The background shader lays the title picture at 60%: an opaque white one lets the
            // background colour through, (122, 179, 255) giving about (202, 225, 255).
            Texture2D white = new Texture2D(game.GraphicsDevice, 1, 1);
            white.SetData(new[] { Color.White });
            // Putting one opaque white pixel in place of the title bitmap makes the drawn colour
            // depend only on the background blend, not on the artwork.
            GameRun.SetField(typeof(ImageManager), "titleBitmap", white);
            // The top screen is drawn into a 1280x720 render target, which is unbound from the
            // device before GetData reads back one pixel near the top-left corner.
            RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 1280, 720);
            game.GraphicsDevice.SetRenderTarget(target);
            GameRun.Top(game).Draw(new GameTime());
            game.GraphicsDevice.SetRenderTarget(null);
            Color[] corner = new Color[1];
            target.GetData(0, new Rectangle(2, 2, 1, 1), corner, 0, 1);
            // At 60% white over (122, 179, 255): 0.6 × 255 + 0.4 × 122 ≈ 202 and 0.6 × 255 + 0.4 ×
            // 179 ≈ 225; the ±5 ranges allow for rounding, and blue is not checked because both
            // inputs give 255.
            Assert.InRange(corner[0].R, 197, 207);
            Assert.InRange(corner[0].G, 220, 230);
            yield return 30;
        }
    }
}
