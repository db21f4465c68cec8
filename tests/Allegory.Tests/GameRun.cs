using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Allegory.Tests
{
    /// <summary>
    /// Runs the real game, stepping a script from inside it once a frame as a player would play:
    /// each number the script yields is how many frames pass before its next step.
    /// </summary>
    class GameRun : GameComponent
    {
        readonly IEnumerator<int> script;
        int wait;

        /// <summary>
        /// True once the script has run to its end; the game then exits.
        /// </summary>
        public bool Finished;

        GameRun(Game game, IEnumerable<int> script)
            : base(game)
        {
            this.script = script.GetEnumerator();
        }

        public override void Update(GameTime gameTime)
        {
            if (wait > 0)
            {
                wait--;
            }
            else if (script.MoveNext())
            {
                wait = script.Current;
            }
            else
            {
                Finished = true;
                Game.Exit();
            }
        }

        /// <summary>
        /// Starts the game on the storage folder given and plays the script to its end, or until
        /// the game ends; true when the script ran to its end.
        /// </summary>
        public static bool Play(string storage, Func<Allegory, IEnumerable<int>> script)
        {
            StorageDevice.Folder = storage;
            try
            {
                using (Allegory game = new Allegory())
                {
                    game.IsFixedTimeStep = false;
                    GameRun run = new GameRun(game, script(game));
                    game.Components.Add(run);
                    game.Run();
                    return run.Finished;
                }
            }
            finally
            {
                // MonoGame deletes the game's GL context in the next game's loop, after SDL has
                // been shut down and started again, which crashes, and it shuts OpenAL down
                // without marking it so; one test game after another in this process leaves the
                // context undeleted and has the next game start OpenAL again.
                Field<List<IntPtr>>(typeof(GraphicsDevice), "_disposeContexts").Clear();
                FieldInfo sound = FieldOf(typeof(SoundEffect), "_systemState");
                sound.SetValue(null, Enum.ToObject(sound.FieldType, 0));
            }
        }

        public static string NewStorage()
        {
            return Path.Combine(Path.GetTempPath(), "allegory-tests", Guid.NewGuid().ToString());
        }

        public static GameScreen[] Screens(Game game)
        {
            return game.Components.OfType<ScreenManager>().Single().GetScreens();
        }

        public static GameScreen Top(Game game)
        {
            return Screens(game).Last();
        }

        /// <summary>
        /// Waits until the title screen is up and has the focus.
        /// </summary>
        public static IEnumerable<int> UntilTitle(Game game)
        {
            while (!game.Components.OfType<ScreenManager>().Any() || !(Top(game) is TitleScreen) || Top(game).ScreenState != ScreenState.Active)
                yield return 0;
        }

        /// <summary>
        /// Waits until the screen on top is active.
        /// </summary>
        public static IEnumerable<int> Settle(Game game)
        {
            yield return 1;
            while (Top(game).ScreenState != ScreenState.Active || Screens(game).Any(s => s.IsExiting))
                yield return 0;
        }

        /// <summary>
        /// Starts a game from the title screen in the game mode the menu opens on, and waits
        /// until its intro is over.
        /// </summary>
        public static IEnumerable<int> StartGame(Game game)
        {
            foreach (int frames in UntilTitle(game)) yield return frames;
            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in Settle(game)) yield return frames;
            foreach (int frames in Press(Buttons.A)) yield return frames;
            foreach (int frames in Settle(game)) yield return frames;
            while (Field<int>(Top(game), "introFrames") > 0)
                yield return 0;
        }

        /// <summary>
        /// Presses a button on the stand-in controller and lets it go.
        /// </summary>
        public static IEnumerable<int> Press(Buttons button)
        {
            VirtualController.Hold(button, true);
            yield return 2;
            VirtualController.Hold(button, false);
            yield return 2;
        }

        public static string[] Entries(GameScreen menu)
        {
            return Field<List<MenuEntry>>(menu, "menuEntries").Select(e => e.Text).ToArray();
        }

        public static Cue Music(string cue)
        {
            return Field<Cue>(typeof(AudioManager), cue);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)FieldOf(target is Type ? (Type)target : target.GetType(), name).GetValue(target is Type ? null : target);
        }

        public static void SetField(object target, string name, object value)
        {
            FieldOf(target is Type ? (Type)target : target.GetType(), name).SetValue(target is Type ? null : target, value);
        }

        static FieldInfo FieldOf(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(name);
        }
    }
}
