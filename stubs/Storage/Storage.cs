// Stand-in for Microsoft.Xna.Framework.Storage (the Xbox storage devices), which MonoGame does not have:
// one device backed by a folder. The setting XNA_STORAGE_FOLDER chooses the folder (default: the user's
// local application data, "XnaStorage"); each player gets a subfolder, each container a folder in it.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private readonly string _Folder;

        private StorageDevice(string folder)
        {
            _Folder = folder;
        }

        internal static string RootFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("XNA_STORAGE_FOLDER");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XnaStorage");
                return folder;
            }
        }

        /// <summary>
        /// Always true in this stub, while an XNA device can report false once it is disconnected.
        /// </summary>
        public bool IsConnected
        {
            get { return true; }
        }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return CompletedResult.Complete(new StorageDevice(Path.Combine(RootFolder, player.ToString())), callback, state);
        }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return CompletedResult.Complete(new StorageDevice(Path.Combine(RootFolder, "AllPlayers")), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(_Folder, displayName);
            Directory.CreateDirectory(folder);
            return CompletedResult.Complete(new StorageContainer(folder), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedResult)result).Value;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        private readonly string _Folder;

        internal StorageContainer(string folder)
        {
            _Folder = folder;
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(_Folder, file));
        }

        public Stream OpenFile(string file, FileMode mode, FileAccess access)
        {
            return File.Open(Path.Combine(_Folder, file), mode, access);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(_Folder, file));
        }

        /// <summary>
        /// Does nothing here. In XNA, disposing the container commits its changes, whereas this
        /// stub writes each file straight to its folder.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
