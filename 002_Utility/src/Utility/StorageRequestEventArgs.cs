/*
 * Event data for StorageManager.StatusChange, carrying the outcome of a storage request.
 */
using System;

namespace Alretra.Rabbit.Utility
{
    public class StorageRequestEventArgs : EventArgs
    {
        public StorageRequestStatus Status { get; set; }

        public StorageRequestEventArgs(StorageRequestStatus status)
        {
            Status = status;
        }
    }
}
