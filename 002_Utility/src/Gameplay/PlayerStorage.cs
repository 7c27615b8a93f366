/*
 * Keeps a player's registered storage items in step with files in a storage container.
 * RequestReady or OpenStorage starts an asynchronous chain: the device selector for the player's
 * index completes in EndStorageSelect, which opens a container named after the game, and
 * EndOpenContainer stores that container and loads every registered item. While the chain runs,
 * _RequestRunning blocks a second request. Items are read and written through LoadFile and
 * SaveFile, which return null when storage isn't ready or loading is off, so callers then skip
 * that item.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace Alretra.Rabbit.Gameplay
{
    public class PlayerStorage
    {
        /// <summary>
        /// Keyed by each item's FileName; stays null until the first RegisterStorageItem call.
        /// </summary>
        private Dictionary<string, IStorageItem> _StoredItems;
        private StorageDevice _Dev;
        private StorageContainer _Storage;
        private bool _RequestRunning;
        private PlayerIndex _Index;
        private bool _TryLoad;

        public bool TryLoad
        {
            get
            {
                return _TryLoad;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that was never registered.
        /// </summary>
        public IStorageItem this[string FileName]
        {
            get
            {
                return _StoredItems[FileName];
            }
        }

        public PlayerStorage(PlayerIndex index)
        {
            _Index = index;
        }

        public void SetTryLoad(bool value)
        {
            _TryLoad = value;
        }

        /// <summary>
        /// With TryLoad off, storage counts as ready at once; otherwise it needs a finished
        /// request, a connected device and an open container.
        /// </summary>
        public bool Ready
        {
            get
            {
                return !_TryLoad || (!_RequestRunning && _Dev != null && _Dev.IsConnected && _Storage != null);
            }
        }

        /// <summary>
        /// Returns early if storage is ready or a request is pending; a stale device is closed
        /// first, which also saves every item, before a new selection starts.
        /// </summary>
        public void OpenStorage()
        {
            if (Ready)
            {
                return;
            }

            if (_RequestRunning)
            {
                return;
            }
            
            if (_Dev != null)
            {
                CloseStorage();
            }
            RequestReady();
        }

        private void EndStorageSelect(IAsyncResult ar)
        {
            try
            {
                _Dev = StorageDevice.EndShowSelector(ar);
                // A null or disconnected device ends the request here, with no container opened.
                if (_Dev != null && _Dev.IsConnected)
                {
                    _Dev.BeginOpenContainer(AlretraRabbit.Instance.GameName, new AsyncCallback(EndOpenContainer), null);
                }
                else
                {
                    _RequestRunning = false;
                }
            }
            catch (Exception e)
            {
                _RequestRunning = false;
                ShowSorry(e);
            }
        }

        private void EndOpenContainer(IAsyncResult ar)
        {
            try
            {
                if (_Dev != null && _Dev.IsConnected)
                {
                    // Any previous container is disposed before the new one replaces it.
                    if (_Storage != null)
                    {
                        _Storage.Dispose();
                    }
                    _Storage = _Dev.EndOpenContainer(ar);
                }
                // The flag must clear before loading, because LoadFile requires Ready, and Ready
                // is false while a request runs.
                _RequestRunning = false;
                LoadAllStorageItem();
            }
            catch (Exception e)
            {
                _RequestRunning = false;
                ShowSorry(e);
            }
        }

        public void RequestReady()
        {
            if (Ready)
            {
                return;
            }

            if (_RequestRunning)
            {
                return;
            }
            // Set before the call so later calls return early until a callback clears it.
            _RequestRunning = true;
            StorageDevice.BeginShowSelector(_Index, new AsyncCallback(EndStorageSelect), null);
        }

        /// <summary>
        /// Saves first, while the container is still open, then drops both container and device, so
        /// Ready is false while TryLoad is on.
        /// </summary>
        public void CloseStorage()
        {
            SaveAllStorageItem();
            if (_Storage != null)
            {
                _Storage.Dispose();
            }
            _Storage = null;
            _Dev = null;
        }

        /// <summary>
        /// Returns null instead of throwing when not ready, when loading is off, when the file is
        /// missing or when opening fails; the caller must dispose the reader.
        /// </summary>
        public StreamReader LoadFile(string FilePath)
        {
            try
            {
                if (!Ready)
                {
                    return null;
                }
                if(!_TryLoad)
                {
                    return null;
                }
                if (!_Storage.FileExists(FilePath))
                {
                    return null;
                }
                return new StreamReader(_Storage.OpenFile(FilePath, FileMode.Open, FileAccess.Read));
            }
            catch(Exception e)
            {
                ShowSorry(e);
            }
                return null;
        }
        
        private void ShowSorry(Exception ex)
        {
            if (Guide.IsVisible)
            {
                return;
            }
        }

        /// <summary>
        /// Null in the same cases as LoadFile, plus a disconnected device; an existing file is
        /// replaced by CreateFile.
        /// </summary>
        public StreamWriter SaveFile(string FilePath)
        {
            try
            {
                if (!Ready)
                {
                    return null;
                }

                if (!_TryLoad)
                {
                    return null;
                }


                if (!_Dev.IsConnected)
                {
                    return null;
                }

                return new StreamWriter(_Storage.CreateFile(FilePath));
            }
            catch (Exception e)
            {
                ShowSorry(e);
            }
            return null;
        }

        /// <summary>
        /// A second item with the same FileName makes Dictionary.Add throw; the item gets this
        /// storage back through its Storage property.
        /// </summary>
        public void RegisterStorageItem(IStorageItem item)
        {
            if (_StoredItems == null)
            {
                _StoredItems = new Dictionary<string, IStorageItem>();
            }

            _StoredItems.Add(item.FileName, item);
            item.Storage = this;
        }

        /// <summary>
        /// An exception from one item ends the loop, so items after it stay unloaded.
        /// </summary>
        public void LoadAllStorageItem()
        {
            try
            {
                foreach (IStorageItem i in _StoredItems.Values)
                {
                    LoadStorageItem(i);
                }
            }
            catch (Exception e)
            {
                ShowSorry(e);
            }
        }

        public void LoadStorageItem(IStorageItem item)
        {
            // A null reader means nothing was loaded, and the item keeps its current values.
            StreamReader reader = LoadFile(item.FileName);
            if (reader != null)
            {
                item.Load(reader);
                reader.Close();
                reader.Dispose();
            }

        }

        public void SaveAllStorageItem()
        {
            try
            {
                foreach (IStorageItem i in _StoredItems.Values)
                {
                    SaveStorageItem(i);
                }
            }
            catch (Exception e)
            {
                ShowSorry(e);
            }
        }

        public void SaveStorageItem(IStorageItem item)
        {
            StreamWriter writer = SaveFile(item.FileName);
            if (writer != null)
            {
                item.Save(writer);
                writer.Close();
                writer.Dispose();
            }
        }

        /// <summary>
        /// Touches no files; it only calls Reset on each registered item.
        /// </summary>
        public void Reset()
        {
            foreach (IStorageItem i in _StoredItems.Values)
            {
                i.Reset();
            }
        }

        /// <summary>
        /// Saves only items whose RequreSave is set; each save goes through SaveFile, so nothing is
        /// written until storage is ready.
        /// </summary>
        public void HandleRequests()
        {
            try
            {
                foreach (IStorageItem i in _StoredItems.Values)
                {
                    if (i.RequreSave)
                    {
                        SaveStorageItem(i);
                    }
                }
            }
            catch (Exception e)
            {
                ShowSorry(e);
            }
        }
    }
}
