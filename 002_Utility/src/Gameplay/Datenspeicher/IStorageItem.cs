/*
 * Declares the interface for player data stored in its own file, which is loaded and saved through
 * streams, can be reset and reports whether it needs saving.
 */
using Microsoft.Xna.Framework.Storage;
using System.IO;
using Alretra.Rabbit.Utility;

namespace Alretra.Rabbit.Gameplay
{
    public interface IStorageItem
    {
        string FileName { get; }
        bool RequreSave { get; }
        PlayerStorage Storage { set; }
        void Load(StreamReader sr);
        void Save(StreamWriter sw);
        void Reset();
    }

    public delegate void PlayerBaseDelegate(PlayerBase player);
}
