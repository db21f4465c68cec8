// Stand-in for Microsoft.Xna.Framework.Storage, which the Xbox 360 gave the game and MonoGame
// lacks: the storage device is a folder on this machine that outlives the program, connected
// while the folder exists.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        /// <summary>
        /// The folder the device selector hands out.
        /// </summary>
        public static string Folder = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            "Allegory", "StorageDevice");

        readonly string path;

        public StorageDevice(string path)
        {
            this.path = path;
            Directory.CreateDirectory(path);
        }

        public bool IsConnected
        {
            get { return Directory.Exists(path); }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(System.IO.Path.Combine(path, titleName));
        }
    }

    public class StorageContainer : IDisposable
    {
        public StorageContainer(string path)
        {
            Path = path;
            Directory.CreateDirectory(path);
        }

        public string Path { get; }

        public void Dispose()
        {
        }
    }
}
