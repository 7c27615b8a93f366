/*
 * Loads and releases shared resources by reflection. Preload finds every type in this assembly
 * that implements IPreload and calls its public methods named Preload with the ContentManager.
 * Unload calls their methods named Unload with no arguments. The IsLoaded flag makes each call do
 * nothing until the other one has run.
 */
using System;
using Microsoft.Xna.Framework.Content;
using System.Reflection;

namespace Alretra.Rabbit.Graphics
{
    public partial class Preloader
    {
        private static bool _IsLoaded = false;
        public static bool IsLoaded
        {
            get { return _IsLoaded; }
        }

        #region - Static Loading and unloading code -
        
        /// <summary>
        /// Loads common resources
        /// </summary>
        /// <param name="mgr">contentmanager</param>
        public static void Preload(ContentManager mgr)
        {
            if (_IsLoaded) { return; }
            Type preloader = typeof(IPreload);

            foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
            {
                foreach (Type inter in t.GetInterfaces())
                {
                    if (inter == preloader)
                    {
                        
                        foreach (MethodInfo info in (t as Type).GetMethods())
                        {
                            if (info.Name == "Preload")
                            {
                                // These methods are invoked with no target, so each must be
                                // static. A method that does not take a single ContentManager
                                // argument makes Invoke throw.
                                info.Invoke(null, new object[] {mgr});
                            }
                        }
                    }
                }
            }
            // Set only after every method has returned; an exception leaves it false, so a later
            // call tries the whole set again.
            _IsLoaded = true;
        }

        public static void Unload()
        {
            if (!_IsLoaded) { return; }
            Type preload = typeof(IPreload);
            foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
            {
                foreach (Type Inter in t.GetInterfaces())
                {
                    if (Inter == preload)
                    {
                        foreach (MethodInfo info in t.GetMethods())
                        {
                            if (info.Name == "Unload")
                            {
                                info.Invoke(null, null);
                            }
                        }
                    }
                }
            }
            _IsLoaded = false;
        } 
        #endregion
    }
}
