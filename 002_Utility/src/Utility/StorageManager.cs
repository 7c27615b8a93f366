/*
 * Obtains a storage container through an asynchronous chain of calls. GetStarageContainer returns
 * the container once a connected device and an open container exist. Otherwise it starts the
 * device selector and returns null, so callers must ask again later. The selector's callback opens
 * the container, and the open callback stores it and raises StatusChange with success, while a
 * failed step raises it with Pending. RequestRunning blocks a second selector while one chain is
 * in flight.
 */
using System;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Alretra.Rabbit.Utility
{
    /// <summary>
    /// Verwaltet die Speicher für TI und PC
    /// </summary>
    public class StorageManager : GameComponent
    {
        private StorageContainer _Storage;
        private StorageDevice _Dev;

        public bool IsStorageValid
        {
            get
            {
                return _Dev != null && _Dev.IsConnected && _Storage != null;
            }
        }

        public bool RequestRunning = false;

        public event EventHandler<StorageRequestEventArgs> StatusChange;

        public StorageManager(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Request Access 
        /// </summary>
        /// <returns>StorageContainer, null until access is requestet</returns>
        public StorageContainer GetStarageContainer()
        {
            if (IsStorageValid)
            {
                return _Storage;
            }
            else
            {
                // The selector is not shown while the Guide is already on screen or a request is
                // pending; in every case the caller gets null on this call.
                if (!Guide.IsVisible && !RequestRunning)
                {
                    RequestRunning = true;
                    StorageDevice.BeginShowSelector(EndStorageSelect, null);
                }
                return null;
            }
        }

        private void EndStorageSelect(IAsyncResult ar)
        {
            _Dev = StorageDevice.EndShowSelector(ar);
            // A cancelled or disconnected choice ends the chain here and lets a later call start
            // over.
            if (_Dev != null && _Dev.IsConnected)
            {
                _Dev.BeginOpenContainer(
                    "Quizocalypse",
                    EndOpenContainer,
                    null);
            }

            else
            {
                RequestRunning = false;
                FireStatusChange(StorageRequestStatus.Pending);
            }
        }

        private void EndOpenContainer(IAsyncResult ar)
        {
            if (_Dev != null && _Dev.IsConnected)
            {
                // A container from an earlier request is disposed before being replaced.
                if (_Storage != null)
                {
                    _Storage.Dispose();
                }
                this._Storage = _Dev.EndOpenContainer(ar);
                FireStatusChange(StorageRequestStatus.Sucess);
            }
            else
            {
                FireStatusChange(StorageRequestStatus.Pending);
            }
            // Cleared last, so a handler reacting to a Pending status cannot start a new request
            // from inside this chain.
            RequestRunning = false;
        }

        private void FireStatusChange(StorageRequestStatus status)
        {
            if (StatusChange != null)
            {
                StatusChange(this, new StorageRequestEventArgs(status));
            }
        }
    }
}
