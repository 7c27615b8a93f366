using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Alretra.Rabbit;

namespace Alretra.Rabbit.Input
{
    /// <summary>
    /// Encapsulates Keyboard related input functions, including single and simultanious button presses.
    /// Can differ between the player that pressed the button.
    /// 
    /// The Update method should be called once each game cycle!
    /// </summary>
    public class KayboardInput
    {
        /// <summary>
        /// Indexed by (int)PlayerIndex, 0 to 3. Before the first Update both arrays hold default
        /// states, which report no keys down.
        /// </summary>
        private KeyboardState[] _CurrentState = new KeyboardState[4];
        private KeyboardState[] _LastState = new KeyboardState[4];

        /// <summary>
        /// updates the internal KeybaordState buffer. Should beeing called once per round.
        /// </summary>
        public void Update()
        {
            // The current states are copied into the last states before refreshing. Reversed, both
            // would be equal and no hit or release could ever be detected.
            _CurrentState.CopyTo(_LastState,0);
            _CurrentState[0] = Keyboard.GetState(PlayerIndex.One);
            _CurrentState[1] = Keyboard.GetState(PlayerIndex.Two);
            _CurrentState[2] = Keyboard.GetState(PlayerIndex.Three);
            _CurrentState[3] = Keyboard.GetState(PlayerIndex.Four);
        }

        /// <summary>
        /// Compares two pad states section by section and returns true on the first difference.
        /// PacketNumber is not compared, so equal input with different packets counts as unchanged.
        /// </summary>
        public bool StateCanged(GamePadState left, GamePadState right)
        {
            if (left.Buttons != right.Buttons)
                return true;
            if (left.DPad != right.DPad)
                return true;
            if (left.ThumbSticks != right.ThumbSticks)
                return true;
            if (left.Triggers != right.Triggers)
                return true;

            return false;
        }

        #region Key Down Check
        /// <summary>
        /// Returns true if the Key button of one Keyboard is pressed
        /// </summary>
        /// <param name="button">The button to check</param>
        /// <returns></returns>
        public bool IsPressed(Keys button)
        {
            // The default mode reads the snapshot from the last Update.
            return IsPressed(button, BufferMode.Cache);
        }
        /// <summary>
        /// Returns true if the Key button of one Keyboard is pressed
        /// </summary>
        /// <param name="button">The button to check</param>
        /// <param name="mode">Determine if pad should use cached entry or actually perform query</param>
        /// <returns></returns>
        public bool IsPressed(Keys button, BufferMode mode)
        {
            // Players are checked from One to Four and the search stops at the first match.
            if (IsPressed(button, PlayerIndex.One, mode))
            {
                return true;
            }
            if (IsPressed(button, PlayerIndex.Two, mode))
            {
                return true;
            }
            if (IsPressed(button, PlayerIndex.Three, mode))
            {
                return true;
            }
            if (IsPressed(button, PlayerIndex.Four, mode))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true  if the Key button of one Keyboard is pressed. The out indicates the player
        /// </summary>
        /// <param name="button">The button to check</param>
        /// <param name="player">out containing the PlayerIndex of the pad</param>
        /// <returns></returns>
        public bool IsPressed(Keys button, out PlayerIndex player)
        {
            return IsPressed(button, out player, BufferMode.Cache);
        }

        /// <summary>
        /// Returns true  if the Key button of one Keyboard is pressed. The out indicates the player
        /// </summary>
        /// <param name="button">The button to check</param>
        /// <param name="player">out containing the PlayerIndex of the pad</param>
        /// <param name="mode">Determine if pad should use cached entry or actually perform query</param>
        /// <returns></returns>
        public bool IsPressed(Keys button, out PlayerIndex player, BufferMode mode)
        {
            if (IsPressed(button, PlayerIndex.One, mode))
            {
                player = PlayerIndex.One;
                return true;
            }
            if (IsPressed(button, PlayerIndex.Two, mode))
            {
                player = PlayerIndex.Two;
                return true;
            }
            if (IsPressed(button, PlayerIndex.Three, mode))
            {
                player = PlayerIndex.Three;
                return true;
            }
            if (IsPressed(button, PlayerIndex.Four, mode))
            {
                player = PlayerIndex.Four;
                return true;
            }
            // The out value must be assigned, so it is One on failure; check the return value, not
            // the player.
            player = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// Returns true if the button of the given Keyboard is pressed.
        /// </summary>
        /// <param name="button">The button to check</param>
        /// <param name="player">The player</param>
        /// <returns></returns>
        public bool IsPressed(Keys button, PlayerIndex player)
        {
            return IsPressed(button, player, BufferMode.Cache);
        }

        /// <summary>
        /// Returns true if the button of the given Keyboard is pressed.
        /// </summary>
        /// <param name="button">The button to check</param>
        /// <param name="player">The player</param>
        /// <param name="mode">Determine if pad should use cached entry or actually perform query</param>
        /// <returns></returns>
        public bool IsPressed(Keys button, PlayerIndex player, BufferMode mode)
        {
            // Cache reads the snapshot from the last Update; any other mode queries the keyboard
            // now, which can differ from the snapshot within the same frame.
            if (mode == BufferMode.Cache)
            {
                return _CurrentState[(int)player].IsKeyDown(button);
            }
            else
            {
                return Keyboard.GetState(player).IsKeyDown(button);
            }
        }

        #endregion

        #region Key Hit Check

        /// <summary>
        /// Returns true if the button of one of the Keyboards was pressed and released since the last cylce.
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public bool IsHit(Keys button)
        {
            return IsHit(button, BufferMode.Cache);
        }

        /// <summary>
        /// Returns true if the button of one of the Keyboards was pressed and released since the last cylce.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="mode">Determine if pad should use cached entry or actually perform query</param>
        /// <returns></returns>
        public bool IsHit(Keys button, BufferMode mode)
        {
            // True if any of the four keyboards has the key going down this cycle.
            if (IsHit(button, PlayerIndex.One, mode))
            {
                return true;
            }
            if (IsHit(button, PlayerIndex.Two, mode))
            {
                return true;
            }
            if (IsHit(button, PlayerIndex.Three, mode))
            {
                return true;
            }
            if (IsHit(button, PlayerIndex.Four, mode))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This method indicates wether a button was hit on one of the Keyoards and
        /// indicates  which Keyboard.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="player">The PlayerIndex of the Keyboard</param>
        /// <returns></returns>
        public bool IsHit(Keys button, out PlayerIndex player)
        {
            return IsHit(button, out player, BufferMode.Cache);
        }

        /// <summary>
        /// This method indicates wether a button was hit on one of the Keyoards and
        /// indicates  which Keyboard.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="player">The PlayerIndex of the Keyboard</param>
        /// <param name="mode">Determine if pad should use cached entry or actually perform query</param>
        /// <returns></returns>
        public bool IsHit(Keys button, out PlayerIndex player, BufferMode mode)
        {
            if (IsHit(button, PlayerIndex.One, mode))
            {
                player = PlayerIndex.One;
                return true;
            }
            if (IsHit(button, PlayerIndex.Two, mode))
            {
                player = PlayerIndex.Two;
                return true;
            }
            if (IsHit(button, PlayerIndex.Three, mode))
            {
                player = PlayerIndex.Three;
                return true;
            }
            if (IsHit(button, PlayerIndex.Four, mode))
            {
                player = PlayerIndex.Four;
                return true;
            }
            player = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// Wheter the Key button is pressed and released in two succesing cyles for the given Keyborad.
        /// </summary>
        /// <param name="button">The button to ceck</param>
        /// <param name="player">The PlayerIndex of the ceked Keyboard</param>
        /// <returns></returns>
        public bool IsHit(Keys button, PlayerIndex player)
        {
            return IsHit(button, player, BufferMode.Cache);
        }

        /// <summary>
        /// Wheter the Key button is pressed and released in two succesing cyles for the given Keyborad.
        /// </summary>
        /// <param name="button">The button to ceck</param>
        /// <param name="player">The PlayerIndex of the ceked Keyboard</param>
        /// <param name="mode">Determine if pad should use cached entry or actually perform query</param>
        /// <returns></returns>
        public bool IsHit(Keys button, PlayerIndex player, BufferMode mode)
        {


            KeyboardState current;
            // The previous state always comes from the buffer, even for a live query, so live mode
            // compares against the snapshot taken before the last Update.
            KeyboardState prev = _LastState[(int)player];
            if (mode == BufferMode.Cache)
            {
                current = _CurrentState[(int)player];
            }
            else
            {

                current = Keyboard.GetState(player);
            }

            // True only in the cycle the key goes down; a key held for several cycles returns
            // false after the first one.
            if (current.IsKeyDown(button) && prev.IsKeyUp(button))
            {
                return true;
            }
            return false;

        }

        public bool IsReleased(Keys button, PlayerIndex player)
        {
            return IsReleased(button, player, BufferMode.Cache);
        }

        public bool IsReleased(Keys button, PlayerIndex player, BufferMode mode)
        {


            KeyboardState current;
            KeyboardState prev = _LastState[(int)player];
            if (mode == BufferMode.Cache)
            {
                current = _CurrentState[(int)player];
            }
            else
            {

                current = Keyboard.GetState(player);
            }

            // Release edge: up now and down in the previous snapshot, so it is true for one cycle
            // only.
            if (current.IsKeyUp(button) && prev.IsKeyDown(button))
            {
                return true;
            }
            return false;

        }

        #endregion
    }
}
