/*
 * Declares the interface for plugins, which load with the running game and can later be unloaded.
 */
using Microsoft.Xna.Framework;

namespace Alretra.Rabbit.Plugin
{ 
    public interface IPlugin
    {
        void Load(Game game);
        void Unload();
    }
}
