/*
 * Loads one XACT audio engine with a sound bank and a wave bank per instrument or group, and plays
 * cues from them by name. initialize must run first, because every other method uses the engine or
 * a bank it creates. The per-bank play methods start one-shot cues and keep no handle. The title,
 * game-mode and game-over cues are kept in fields so they can be stopped and started again. update
 * should run regularly: it pumps the engine and pauses or resumes the title and game-mode music
 * when the Guide overlay opens or closes.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Allegory
{
    static class AudioManager
    {
        /// <summary>
        /// Handles for tracked music; null means the cue has not been started since the last stop,
        /// and the play methods use that as their guard.
        /// </summary>
        static Cue titleCue;
        static Cue gameModeCue;
        static Cue gameOverCue;

        /// <summary>
        /// Remembers that the Guide pause has already been applied, so update acts once on each
        /// open or close instead of on every call while the Guide is visible.
        /// </summary>
        static bool guideOpen = false;

        /// <summary>
        /// The single engine shared by every bank below; all banks are built against it.
        /// </summary>
        static AudioEngine audioEngine;

        /// <summary>
        /// Sound banks hold the cue definitions that the methods play by name, and wave banks hold
        /// the audio data those cues refer to, so a cue needs both loaded.
        /// </summary>
        static SoundBank musicSoundBank;
        static SoundBank fxSoundBank;
        static SoundBank drumSoundBank;
        static SoundBank bassSoundBank;
        static SoundBank organSoundBank;
        static SoundBank pianoLSoundBank;
        static SoundBank eBassLSoundBank;
        static SoundBank kSoundBank;
        static SoundBank latinSoundBank;
        static SoundBank adreSoundBank;
        static SoundBank eBassSSoundBank;
        static SoundBank mbSoundBank;
        static SoundBank beavisSoundBank;
        static SoundBank aroundSoundBank;
        static SoundBank ultraSoundBank;
        static SoundBank junkieSoundBank;
        static SoundBank leadSoundBank;
        static SoundBank bellSoundBank;

        static WaveBank musicWaveBank;
        static WaveBank fxWaveBank;
        static WaveBank drumWaveBank;
        static WaveBank bassWaveBank;
        static WaveBank organWaveBank;
        static WaveBank pianoLWaveBank;
        static WaveBank eBassLWaveBank;
        static WaveBank kWaveBank;
        static WaveBank latinWaveBank;
        static WaveBank adreWaveBank;
        static WaveBank eBassSWaveBank;
        static WaveBank mbWaveBank;
        static WaveBank beavisWaveBank;
        static WaveBank aroundWaveBank;
        static WaveBank ultraWaveBank;
        static WaveBank junkieWaveBank;
        static WaveBank leadWaveBank;
        static WaveBank bellWaveBank;

        public static void initialize()
        {
            // The engine is created from the .xgs settings file before any bank, because each bank
            // constructor takes the engine.
            audioEngine = new AudioEngine("Content/Audio/Allegory.xgs");

            musicSoundBank = new SoundBank(audioEngine, "Content/Audio/Music.xsb");
            fxSoundBank = new SoundBank(audioEngine, "Content/Audio/FX.xsb");
            drumSoundBank = new SoundBank(audioEngine, "Content/Audio/Drum.xsb");
            bassSoundBank = new SoundBank(audioEngine, "Content/Audio/Bass.xsb");
            organSoundBank = new SoundBank(audioEngine, "Content/Audio/Organ.xsb");
            pianoLSoundBank = new SoundBank(audioEngine, "Content/Audio/PianoL.xsb");
            eBassLSoundBank = new SoundBank(audioEngine, "Content/Audio/EbassL.xsb");
            kSoundBank = new SoundBank(audioEngine, "Content/Audio/K.xsb");
            latinSoundBank = new SoundBank(audioEngine, "Content/Audio/Latin.xsb");
            adreSoundBank = new SoundBank(audioEngine, "Content/Audio/Adre.xsb");
            eBassSSoundBank = new SoundBank(audioEngine, "Content/Audio/Ebasss.xsb");
            mbSoundBank = new SoundBank(audioEngine, "Content/Audio/mb.xsb");
            beavisSoundBank = new SoundBank(audioEngine, "Content/Audio/beavis.xsb");
            aroundSoundBank = new SoundBank(audioEngine, "Content/Audio/around.xsb");
            ultraSoundBank = new SoundBank(audioEngine, "Content/Audio/ultra.xsb");
            junkieSoundBank = new SoundBank(audioEngine, "Content/Audio/junkie.xsb");
            leadSoundBank = new SoundBank(audioEngine, "Content/Audio/Lead.xsb");
            bellSoundBank = new SoundBank(audioEngine, "Content/Audio/bell.xsb");

            musicWaveBank = new WaveBank(audioEngine, "Content/Audio/Music.xwb");
            fxWaveBank = new WaveBank(audioEngine, "Content/Audio/FX.xwb");
            drumWaveBank = new WaveBank(audioEngine, "Content/Audio/Drum.xwb");
            bassWaveBank = new WaveBank(audioEngine, "Content/Audio/Bass.xwb");
            organWaveBank = new WaveBank(audioEngine, "Content/Audio/Organ.xwb");
            pianoLWaveBank = new WaveBank(audioEngine, "Content/Audio/PianoL.xwb");
            eBassLWaveBank = new WaveBank(audioEngine, "Content/Audio/EbassL.xwb");
            kWaveBank = new WaveBank(audioEngine, "Content/Audio/K.xwb");
            latinWaveBank = new WaveBank(audioEngine, "Content/Audio/Latin.xwb");
            adreWaveBank = new WaveBank(audioEngine, "Content/Audio/Adre.xwb");
            eBassSWaveBank = new WaveBank(audioEngine, "Content/Audio/Ebasss.xwb");
            mbWaveBank = new WaveBank(audioEngine, "Content/Audio/mb.xwb");
            beavisWaveBank = new WaveBank(audioEngine, "Content/Audio/beavis.xwb");
            aroundWaveBank = new WaveBank(audioEngine, "Content/Audio/around.xwb");
			ultraWaveBank = new WaveBank(audioEngine, "Content/Audio/ultra.xwb");
			junkieWaveBank = new WaveBank(audioEngine, "Content/Audio/junkie.xwb");
            leadWaveBank = new WaveBank(audioEngine, "Content/Audio/Lead.xwb");
            bellWaveBank = new WaveBank(audioEngine, "Content/Audio/bell.xwb");
        }

        public static void update()
        {
            // Calling AudioEngine.Update regularly lets XACT advance cue state; without it cues
            // and IsPlaying/IsPaused would not progress.
            audioEngine.Update();
            // On the frame the Guide appears, only cues that are actually playing are paused, so a
            // stopped or never-started cue is left alone; gameOverCue is not touched.
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible && !guideOpen)
            {
                guideOpen = true;
                if (gameModeCue != null && gameModeCue.IsPlaying)
                {
                    gameModeCue.Pause();
                }
                if (titleCue != null && titleCue.IsPlaying)
                {
                    titleCue.Pause();
                }
            }
            // On the frame the Guide closes, only cues paused here or elsewhere are resumed, and
            // guideOpen is cleared so the next opening triggers the pause again.
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible && guideOpen)
            {
                guideOpen = false;
                if (gameModeCue != null && gameModeCue.IsPaused)
                {
                    gameModeCue.Resume();
                }
                if (titleCue != null && titleCue.IsPaused)
                {
                    titleCue.Resume();
                }
            }
        }

        /// <summary>
        /// PlayCue fires and forgets, so sounds started by this and the other per-bank methods
        /// cannot be stopped later or paused by update.
        /// </summary>
        public static void playFX(String cueName)
        {
            fxSoundBank.PlayCue(cueName);
        }

        public static void playDrum(String cueName)
        {
            drumSoundBank.PlayCue(cueName);
        }

        public static void playBass(String cueName)
        {
            bassSoundBank.PlayCue(cueName);
        }

        public static void playOrgan(String cueName)
        {
            organSoundBank.PlayCue(cueName);
        }

        public static void playPianoL(String cueName)
        {
            pianoLSoundBank.PlayCue(cueName);
        }

        public static void playEbassL(String cueName)
        {
            eBassLSoundBank.PlayCue(cueName);
        }

        public static void playK(String cueName)
        {
            kSoundBank.PlayCue(cueName);
        }

        public static void playLatin(String cueName)
        {
            latinSoundBank.PlayCue(cueName);
        }

        public static void playAdre(String cueName)
        {
            adreSoundBank.PlayCue(cueName);
        }

        public static void playEbassS(String cueName)
        {
            eBassSSoundBank.PlayCue(cueName);
        }

        public static void playMB(String cueName)
        {
            mbSoundBank.PlayCue(cueName);
        }

        public static void playBeavis(String cueName)
        {
            beavisSoundBank.PlayCue(cueName);
        }

        public static void playAround(String cueName)
        {
            aroundSoundBank.PlayCue(cueName);
        }

        public static void playUltra(String cueName)
        {
            ultraSoundBank.PlayCue(cueName);
        }

        public static void playJunkie(String cueName)
        {
            junkieSoundBank.PlayCue(cueName);
        }

        public static void playLead(String cueName)
        {
            leadSoundBank.PlayCue(cueName);
        }

        public static void playBell(String cueName)
        {
            bellSoundBank.PlayCue(cueName);
        }

        /// <summary>
        /// Fetches a fresh cue only when none is tracked; if the cue has already finished on its
        /// own, the field is still set, so a later call does nothing until stopTitle clears it.
        /// </summary>
        public static void playTitle()
        {
            if (titleCue == null)
            {
                titleCue = musicSoundBank.GetCue("Allegory");
                titleCue.Play();
            }
        }

        public static void stopTitle()
        {
            if (titleCue != null)
            {
                // Stops at once rather than letting release fade, then clears the field so the
                // next playTitle gets a new cue from the bank.
                titleCue.Stop(AudioStopOptions.Immediate);
                titleCue = null;
            }
        }

        public static void playGameMode()
        {
            if (gameModeCue == null)
            {
                // Same guard as playTitle: repeated calls while a cue is tracked do not start a
                // second copy.
                gameModeCue = musicSoundBank.GetCue("gameMode");
                gameModeCue.Play();
            }
        }

        public static void stopGameMode()
        {
            if (gameModeCue != null)
            {
                gameModeCue.Stop(AudioStopOptions.Immediate);
                gameModeCue = null;
            }
        }

        /// <summary>
        /// Unlike the other tracked music, this cue comes from the FX bank, and update does not
        /// pause it for the Guide.
        /// </summary>
        public static void playGameOver()
        {
            if (gameOverCue == null)
            {
               gameOverCue = fxSoundBank.GetCue("gameover");
               gameOverCue.Play();
            }
        }
        
        public static void stopGameOver()
        {
            if (gameOverCue != null)
            {
                // Clearing after the stop lets playGameOver start it again later.
                gameOverCue.Stop(AudioStopOptions.Immediate);
                gameOverCue = null;
            }
        }

        /// <summary>
        /// The int is passed unscaled as a float to the engine's global variable, so its meaning
        /// and range are set by the XACT project that defines FXVolume.
        /// </summary>
        public static void updateFXVolume(int fxVolume)
        {
            audioEngine.SetGlobalVariable("FXVolume", (float)fxVolume);
        }

        public static void updateMusicVolume(int musicVolume)
        {
            // Same pass-through as updateFXVolume, written to the MusicVolume global variable.
            audioEngine.SetGlobalVariable("MusicVolume", (float)musicVolume);
        }
    }
}
