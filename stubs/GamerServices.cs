// Stand-in for Microsoft.Xna.Framework.GamerServices, which the Xbox 360 gave the game and
// MonoGame lacks. Only the members the game calls: the game runs as a trial that is never
// bought, nobody is signed in, the storage selector hands out the folder StorageDevice stands
// for, the on-screen keyboard reads one line from standard input, and the component plugs in
// the stand-in controller (Controller.cs).
using System;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static volatile bool isVisible;

        /// <summary>
        /// True while the keyboard waits for its line.
        /// </summary>
        public static bool IsVisible
        {
            get { return isVisible; }
        }

        /// <summary>
        /// The game is not bought; only a test's own call sets it otherwise.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            Task<StorageDevice> task = Task.FromResult(new StorageDevice(StorageDevice.Folder));
            callback?.Invoke(task);
            return task;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        /// <summary>
        /// Nothing is sold here.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// Asks for the text on standard output and reads one line from standard input; the
        /// result is null when the input is closed.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            isVisible = true;
            Console.WriteLine(title + " " + description + " [" + defaultText + "]:");
            Task<string> task = Task.Run(() => Console.In.ReadLine());
            task.ContinueWith(t =>
            {
                isVisible = false;
                callback?.Invoke(t);
            });
            return task;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }
    }

    /// <summary>
    /// Plugs in the stand-in controller and keeps it set from the keyboard.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            VirtualController.PlugIn();
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            VirtualController.Update(Keyboard.GetState());
        }
    }

    public class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    /// <summary>
    /// Nobody is signed in: every player's slot answers null.
    /// </summary>
    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }

    public class SignedInGamer : Gamer
    {
        public bool IsSignedInToLive { get; }

        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; }
    }
}
