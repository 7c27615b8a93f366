/*
 * Represents a player tied to one gamepad slot and, when signed in, to a gamer. Assigning Gamer
 * closes the slot's PlayerStorage, loads the Live profile if it can, sets whether the storage may
 * load, resets the storage and raises GamerChanged. Name and Image fall back to a slot label and
 * the base image when there is no gamer or profile. Button checks go to the shared input manager
 * with this slot's index.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alretra.Rabbit.Input;
using Microsoft.Xna.Framework.Input;

namespace Alretra.Rabbit.Gameplay
{
    public class GamePadPlayer : PlayerBase
    {
        #region Events
        /// <summary>
        /// This stays null until a handler is added, which is why GamerChanged is checked for null
        /// before it is raised.
        /// </summary>
        private GamePadPlayerEvent _GamerChanged;

        public event GamePadPlayerEvent GamerChanged
        {
            add { _GamerChanged = (GamePadPlayerEvent)Delegate.Combine(_GamerChanged, value); }
            remove { _GamerChanged = (GamePadPlayerEvent)Delegate.Remove(_GamerChanged, value); }
        }
        #endregion

        #region fields
        /// <summary>
        /// The index is set once in the constructor, and the PlayerStorage is built with the same
        /// value.
        /// </summary>
        private PlayerIndex _Index;
        private SignedInGamer _Gamer;
        private GamerProfile _Profile;
        private PlayerStorage _Storage;
        /// <summary>
        /// The picture is built from the profile the first time Image is read and then reused.
        /// </summary>
        private Texture2D _image;
        #endregion

        #region Public Properties
        public PlayerIndex Index
        {
            get { return _Index; }
        }
        public SignedInGamer Gamer
        {
            get { return _Gamer;  }
            set
            {
                // Assigning the gamer that is already set, including null over null, returns here,
                // so the storage is not closed or reset and no event is raised.
                if (_Gamer == value)
                    return;

                // we can not change the PlayerIndex of the Player beccause it defines the UserProfile!
                if (value != null && value.PlayerIndex != _Index)
                    throw new Exception("Gamer with wrong index assigned");

                // save the current stored data
                _Storage.CloseStorage();

                // assign the new Gamer
                _Gamer = value;

                // on Live try to laod some informations 
                if(_Gamer != null && _Gamer.IsSignedInToLive)
                {
                    try
                    {
                        _Profile = _Gamer.GetProfile();
                    }
                    catch (Exception)
                    {
                        // on unlaoded content we get an axception.
                    }

                    // The storage may load saved data only for a gamer signed in to Live. The else
                    // branch turns loading off.
                    _Storage.SetTryLoad(true);
                }
                else
                {
                    // on ofline content we are not allowd to load any profile.
                    _Profile = null;
                    _Storage.SetTryLoad(false);
                }

                // This reset and the event below run on every real change of gamer, including a
                // sign-out to null.
                _Storage.Reset();
                if (_GamerChanged != null)
                    _GamerChanged(this);

            }
        }
        public GamerProfile Profile
        {
            get
            {
                return _Profile;
            }
        }
        public PlayerStorage Storage
        {
            get { return _Storage; }
        }
        #endregion

        #region Properties
        public override bool Connected
        {
            // The pad state is read on every call and not cached.
            get { return GamePad.GetState(_Index).IsConnected; }
        }
        public bool IsSignedIn
        {
            get { return _Gamer != null; }
        }

        public bool IsAlowedToBuyGame
        {
            get { return _Gamer != null && _Gamer.Privileges.AllowPurchaseContent; }
        }

        public bool IsAlowedToPlayOnline
        {
            get { return _Gamer != null && _Gamer.Privileges.AllowOnlineSessions; }
        }
        #endregion

        #region constructor
        public GamePadPlayer(PlayerIndex index)
        {
            _Index = index;
            _Storage = new PlayerStorage(index);
        }
        #endregion

        #region Public Methoden
        public override string Name
        {
            get
            {
                // With no gamer, slot One gives the name "Player One", taken from the enum's name.
                if (_Gamer != null)
                    return _Gamer.Gamertag;
                else
                    return "Player "+_Index;
            }
        }
        public override Texture2D Image
        {
            get
            {
                if (_Gamer != null)
                {
                    // The profile picture is used only when both a gamer and a loaded profile
                    // exist; otherwise the base image is returned.
                    if (_Profile != null)
                    {
                        if (_image == null)
                            _image = Texture2D.FromStream(AlretraRabbit.Instance.GraphicsDevice, _Profile.GetGamerPicture());
                        return _image;
                    }
                    return base.Image;
                }

                return base.Image;
            }
        }

        public override bool Validate()
        {
            // A player is valid whenever a gamer is assigned, whether or not the pad is connected.
            return _Gamer != null;
        }

        public bool IsHit(Buttons button)
        {
            // Buffered mode is the default for button checks.
            return IsHit(button, BufferMode.Bufferd); 
        }
        public bool IsHit(Buttons button, BufferMode mode)
        {
            return AlretraRabbit.Instance.Input.Pad.IsHit(button, _Index, mode);
        }
        #endregion
    }

    /// <summary>
    /// Both delegates have the same signature; GamerChanged uses GamePadPlayerEvent.
    /// </summary>
    public delegate void GamePadPlayerDelegate(GamePadPlayer player);
    public delegate void GamePadPlayerEvent(GamePadPlayer player);
}
