/*
 * Finds and runs plugins. On Initialize it scans every assembly loaded in the current application
 * domain, creates each type that implements IPlugin through its parameterless constructor, calls
 * Load with the game and keeps the instance. On Dispose it calls Unload on each one in load order
 * and then forgets them all.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;

namespace Alretra.Rabbit.Plugin
{
    public class PluginManager : GameComponent
    {
        private List<IPlugin> _LoadedPlugins = new List<IPlugin>();

        public PluginManager(Game game) : base(game)
        {
            // Registering itself in the game's components is what gets Initialize called when the
            // game initializes them.
            game.Components.Add(this);
        }

        public override void Initialize()
        {
            LoadAllPlugins();
            base.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            UnloadAllPlugins();
            base.Dispose(disposing);
        }

        private void LoadAllPlugins()
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                LoadPluginFromAssambly(asm);
            }
        }

        private void LoadPluginFromAssambly(Assembly asm)
        {
            // Assemblies loaded after Initialize are not scanned.
            foreach (Type t in asm.GetTypes())
            {
                foreach (Type inter in t.GetInterfaces())
                {
                    if (inter == typeof(IPlugin))
                    {
                        IPlugin plugin = (IPlugin)Activator.CreateInstance(t);
                        plugin.Load(this.Game);
                        _LoadedPlugins.Add(plugin);
                    }
                }
            }

        }
        private void UnloadAllPlugins()
        {
            foreach (IPlugin t in _LoadedPlugins)
            {
                t.Unload();
            }
            _LoadedPlugins.Clear();
        }


    }
}
