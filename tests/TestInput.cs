using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Input;

namespace Poopocalypse.Tests
{
    /// <summary>Holds keys down in MonoGame's keyboard state, as SDL does for a real key press.</summary>
    static class TestInput
    {
        static List<Keys> KeyList
        {
            // This reads MonoGame's private static _keys list by reflection, so it breaks if that
            // field is renamed.
            get { return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); }
        }

        public static void Down(Keys key)
        {
            // The key is added once, so a single Up always releases it.
            if (!KeyList.Contains(key)) KeyList.Add(key);
        }

        public static void Up(Keys key)
        {
            KeyList.Remove(key);
        }
    }
}
