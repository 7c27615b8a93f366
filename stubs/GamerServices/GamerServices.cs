// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, guide and billing services),
// which MonoGame does not have. Nobody is signed in unless a test signs a gamer in; the game runs as a
// trial and no purchase is ever granted (only a test may set SimulateTrialMode to false).
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public static class Guide
    {
        public static bool SimulateTrialMode = true;

        /// <summary>No licence can be had here: a trial unless a test simulates the full version.</summary>
        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>The stand-in shows no overlay: its message boxes are answered at once.</summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>The marketplace can't be reached: nothing is bought.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Guide: marketplace for {0} not available, nothing bought", player);
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("Guide message box for {0}: {1}: {2}", player, title, text);
            return CompletedResult.Complete((int?)focusButton, callback, state);
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return BeginShowMessageBox(PlayerIndex.One, title, text, buttons, focusButton, icon, callback, state);
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
        public bool AllowOnlineSessions { get; internal set; }
    }

    public class GamerProfile
    {
        /// <summary>A blank 1x1 picture (BMP).</summary>
        public Stream GetGamerPicture()
        {
            var bmp = new byte[58];
            bmp[0] = (byte)'B'; bmp[1] = (byte)'M'; bmp[2] = 58; bmp[10] = 54;
            bmp[14] = 40; bmp[18] = 1; bmp[22] = 1; bmp[26] = 1; bmp[28] = 24;
            bmp[54] = bmp[55] = bmp[56] = 0xFF;
            return new MemoryStream(bmp);
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; internal set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; internal set; }
    }

    public class SignedInGamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;
        private static readonly SignedInGamer[] _SignedIn = new SignedInGamer[4];

        /// <summary>The gamer signed in on that controller, null if none</summary>
        internal static SignedInGamer Find(PlayerIndex index)
        {
            return _SignedIn[(int)index];
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public string Gamertag { get; private set; }
        public bool IsSignedInToLive { get; private set; }
        public GamerPrivileges Privileges { get; private set; }

        public GamerProfile GetProfile()
        {
            return new GamerProfile();
        }

        /// <summary>Stand-in only: signs a gamer in (no sign-in service exists here; tests call this).</summary>
        public static SignedInGamer SignIn(PlayerIndex index, string gamertag, bool live)
        {
            var gamer = new SignedInGamer { PlayerIndex = index, Gamertag = gamertag, IsSignedInToLive = live, Privileges = new GamerPrivileges { AllowOnlineSessions = live } };
            _SignedIn[(int)index] = gamer;
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs { Gamer = gamer });
            return gamer;
        }

        /// <summary>Stand-in only: signs the gamer out again.</summary>
        public void SignOut()
        {
            if (_SignedIn[(int)PlayerIndex] == this)
                _SignedIn[(int)PlayerIndex] = null;
            if (SignedOut != null)
                SignedOut(null, new SignedOutEventArgs { Gamer = this });
        }
    }
}
