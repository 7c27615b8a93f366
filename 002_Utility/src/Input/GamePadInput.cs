using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Alretra.Rabbit.Input
{
    /// <summary>
    /// Buffers the state of all four pads once per Update, so every query in a frame sees the same
    /// snapshot. BufferMode other than Current polls the pad live instead.
    /// </summary>
    public class GamePadInput
    {
        /// <summary>
        /// Both arrays are indexed by (int)PlayerIndex, One through Four mapping to 0-3. Before the
        /// first Update, every entry is the default state with no buttons down and not connected.
        /// </summary>
        private GamePadState[] _CurrentState = new GamePadState[4];
        private GamePadState[] _LastState = new GamePadState[4];

        private bool _useActivePlayer;
        private PlayerIndex _activePlayer;

        public PlayerIndex ActivePlayer
        {
            get { return _activePlayer; }
            set { _activePlayer = value; }
        }

        public bool UseActivePlayer
        {
            get { return _useActivePlayer; }
            set { _useActivePlayer = value; }
        }

        /// <summary>
        /// Update Input, is called by Component
        /// </summary>
        public void Update()
        {
            // The previous snapshot must be saved before polling, or IsHit, IsReleased and
            // IsConnectedChanged would compare a state with itself. Calling Update more than once
            // per frame drops edges.
            _CurrentState.CopyTo(_LastState, 0);

            //Player,1,2,3,4
            _CurrentState[0] = GamePad.GetState(PlayerIndex.One);
            _CurrentState[1] = GamePad.GetState(PlayerIndex.Two);
            _CurrentState[2] = GamePad.GetState(PlayerIndex.Three);
            _CurrentState[3] = GamePad.GetState(PlayerIndex.Four);
        }

        /// <summary>
        /// Compares the two states to determine if any state has changed. This value is
        /// affected by deadzones specified on the left and right sticks.
        /// </summary>
        /// <param name="left">The left side of the comparison</param>
        /// <param name="right">The right side of the comparison</param>
        /// <returns>The GamePadState comparison value</returns>
        public bool StateCanged(GamePadState left, GamePadState right)
        {
            // Compares button, DPad, stick and trigger values with their equality operators.
            // Connection state is not compared.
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

        /// <summary>
        /// Returns whether a button state is down
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsPressed(Buttons button)
        {
            return IsPressed(button, BufferMode.Current);
        }

        /// <summary>
        /// Returns whether a button state is down
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsPressed(Buttons button, BufferMode mode)
        {
            // With UseActivePlayer set only that pad counts. Otherwise any of the four pads
            // pressing the button returns true.
            if (_useActivePlayer) {
                return IsPressed(button, _activePlayer, mode);
            }
            //Player, 1,2,3,4
            if (IsPressed(button, PlayerIndex.One, mode)) {
                return true;
            }
            if (IsPressed(button, PlayerIndex.Two, mode)) {
                return true;
            }
            if (IsPressed(button, PlayerIndex.Three, mode)) {
                return true;
            }
            if (IsPressed(button, PlayerIndex.Four, mode))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns whether a button state is down
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsPressed(Buttons button, out PlayerIndex player)
        {
            return IsPressed(button, out player, BufferMode.Current);
        }

        /// <summary>
        /// Returns whether a button state is down
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsPressed(Buttons button, out PlayerIndex player, BufferMode mode)
        {
            //Players 1 - 4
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

            // player is One on failure as well, so callers must check the return value before
            // using it.
            player = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// Returns whether a button state is down
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsPressed(Buttons button, PlayerIndex player)
        {
            return IsPressed(button, player, BufferMode.Current);
        }

        /// <summary>
        /// Returns whether a button state is down
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsPressed(Buttons button, PlayerIndex player, BufferMode mode)
        {
            if (mode == BufferMode.Current)
            {
                return _CurrentState[(int)player].IsButtonDown(button);
            }
            // Live poll, which can differ from the buffered state read by other queries this
            // frame.
            return GamePad.GetState(player).IsButtonDown(button);
        }

        #region Buttons
        /// <summary>
        /// Returns if a button state has changed from up to down.
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsHit(Buttons button)
        {
            return IsHit(button, BufferMode.Current);
        }

        /// <summary>
        /// Returns if a button state has changed from up to down.
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsHit(Buttons button, BufferMode mode)
        {
            if (_useActivePlayer) {
                return this.IsHit(button, _activePlayer, mode);
            }
            // Player 1 - 4
            if (IsHit(button, PlayerIndex.One, mode)) {
                return true;
            }
            if (IsHit(button, PlayerIndex.Two, mode)) {
                return true;
            }
            if (IsHit(button, PlayerIndex.Three, mode)) {
                return true;
            }
            if (IsHit(button, PlayerIndex.Four, mode))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns if a button state has changed from up to down.
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsHit(Buttons button, out PlayerIndex player)
        {
            return IsHit(button, out player, BufferMode.Current);
        }

        /// <summary>
        /// Returns if a button state has changed from up to down.
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsHit(Buttons button, out PlayerIndex player, BufferMode mode)
        {
            //Players 1 - 4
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
        /// Returns if a button state has changed from up to down.
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsHit(Buttons button, PlayerIndex player)
        {
            return IsHit(button, player, BufferMode.Current);
        }

        /// <summary>
        /// Returns if a button state has changed from up to down.
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsHit(Buttons button, PlayerIndex player, BufferMode mode)
        {
            if (mode == BufferMode.Current)
            {
                // True only on the Update where the button went from up to down. A held button
                // reports false afterwards.
                if (_CurrentState[(int)player].IsButtonDown(button) &&
                    _LastState[(int)player].IsButtonUp(button))
                    return true;
            }
            else
            {
                // The live state is compared with _LastState, the snapshot from before the latest
                // Update, not with _CurrentState.
                if (GamePad.GetState(player).IsButtonDown(button) &&
                    _LastState[(int)player].IsButtonUp(button))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns whether a button state has changed from down to up.
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsReleased(Buttons button, PlayerIndex player)
        {
            return IsReleased(button, player, BufferMode.Current);
        }

        /// <summary>
        /// Returns whether a button state has changed from down to up.
        /// </summary>
        /// <param name="button">button to check</param>
        /// <returns></returns>
        public bool IsReleased(Buttons button, PlayerIndex player, BufferMode mode)
        {
            if (mode == BufferMode.Current)
            {
                // True only on the Update where the button went from down to up.
                if (_CurrentState[(int)player].IsButtonUp(button) &&
                    _LastState[(int)player].IsButtonDown(button))
                    return true;
            }
            else
            {
                if (GamePad.GetState(player).IsButtonUp(button) &&
                    _LastState[(int)player].IsButtonDown(button))
                    return true;
            }
            return false;
        }
        #endregion

        #region Thumb Sticks

        /// <summary>
        /// Returns a direction for the touched point on the left thumb stick
        /// </summary>
        /// <returns>The position of the left stick</returns>
        public Vector2 GetLeftThumbDir()
        {
            // Averages the sticks of all pads pushed beyond 0.14, so idle pads do not pull the
            // result toward zero. For example, (1,0) and (0,1) give (0.5,0.5).
            if (_useActivePlayer) {
                return this.GetLeftThumbDir(_activePlayer);
            }
            
            int active = 0;
            Vector2 thumb = Vector2.Zero;

            //Players 1 - 4
            Vector2 check = GetLeftThumbDir(PlayerIndex.One);
            if (check.Length() > 0.14f)
            {
                thumb += check;
                active++;
            }
            check = GetLeftThumbDir(PlayerIndex.Two);
            if (check.Length() > 0.14f)
            {
                thumb += check;
                active++;
            }
            check = GetLeftThumbDir(PlayerIndex.Three);
            if (check.Length() > 0.14f)
            {
                thumb += check;
                active++;
            }
            check = GetLeftThumbDir(PlayerIndex.Four);
            if (check.Length() > 0.14f)
            {
                thumb += check;
                active++;
            }

            // Guards the division when no stick is past the threshold.
            if (active == 0)
                return Vector2.Zero;

            return thumb/((float)active);
        }

        /// <summary>
        /// Returns a direction for the touched point on the left thumb stick
        /// </summary>
        /// <param name="player">The player you want the info from</param>
        /// <returns>The position of the left stick</returns>
        public Vector2 GetLeftThumbDir(PlayerIndex player)
        {
            return this.GetLeftThumbDir(player, BufferMode.Current);
        }

        /// <summary>
        /// Returns a direction for the touched point on the left thumb stick
        /// </summary>
        /// <param name="player">The player you want the info from</param>
        /// <returns>The position of the left stick</returns>
        public Vector2 GetLeftThumbDir(PlayerIndex player, BufferMode mode)
        {
            GamePadState current;
            if (mode == BufferMode.Current)
            {
                current = _CurrentState[(int)player];
            }
            else
            {
                current = GamePad.GetState(player);
            }

            // Raw stick value with no threshold applied.
            return current.ThumbSticks.Left;
        }

        /// <summary>
        /// Returns a direction for the touched point on the right thumb stick
        /// </summary>
        /// <returns>The position of the right thumb stick</returns>
        public Vector2 GetRightThumbDir()
        {
            // Same averaging and 0.14 threshold as GetLeftThumbDir.
            if (_useActivePlayer) {
                return this.GetRightThumbDir(_activePlayer);
            }
            
            int active = 0;
            Vector2 thumb = Vector2.Zero;

            //Players 1 - 4
            Vector2 check = GetRightThumbDir(PlayerIndex.One);
            if (check.Length() > 0.14f)
            {
                thumb += check;
                active++;
            }
            check = GetRightThumbDir(PlayerIndex.Two);
            if (check.Length() > 0.14f)
            {
                thumb += check;
                active++;
            }
            check = GetRightThumbDir(PlayerIndex.Three);
            if (check.Length() > 0.14f)
            {
                thumb += check;
                active++;
            }
            check = GetRightThumbDir(PlayerIndex.Four);
            if (check.Length() > 0.14f)
            {
                thumb += check;
                active++;
            }

            if (active == 0)
                return Vector2.Zero;

            return thumb / ((float)active);
        }

        /// <summary>
        /// Returns a direction for the touched point on the right thumb stick
        /// </summary>
        /// <param name="player">The player you want the info from</param>
        /// <returns>The position of the right thumb stick</returns>
        public Vector2 GetRightThumbDir(PlayerIndex player)
        {
            return this.GetRightThumbDir(player, BufferMode.Current);
        }

        /// <summary>
        /// Returns a direction for the touched point on the right thumb stick
        /// </summary>
        /// <param name="player">The player you want the info from</param>
        /// <returns>The position of the right thumb stick</returns>
        public Vector2 GetRightThumbDir(PlayerIndex player, BufferMode mode)
        {
            GamePadState current;
            if (mode == BufferMode.Current) {
                current = _CurrentState[(int)player];
            }else{
                current = GamePad.GetState(player);
            }
            return current.ThumbSticks.Right;
        }

        #endregion

        #region misc
        /// <summary>
        /// Returns whether the GamePad is connected
        /// </summary>
        /// <param name="player">the player to test</param>
        /// <returns></returns>
        public bool IsConnected(PlayerIndex player)
        {
            // Reads only the buffered snapshot from the latest Update.
            return _CurrentState[(int)player].IsConnected;
        }

        /// <summary>
        /// Returns whether the GamePad is connected
        /// </summary>
        /// <param name="player">the player to test</param>
        /// <returns></returns>
        public bool IsConnected(PlayerIndex player, BufferMode mode)
        {
            if (mode == BufferMode.Current)
            {
                return _CurrentState[(int)player].IsConnected;
            }
            return GamePad.GetState(player).IsConnected;
        }

        /// <summary>
        /// Returns whether the connection has changed
        /// </summary>
        /// <param name="player">the player to test</param>
        /// <returns></returns>
        public bool IsConnectedChanged(PlayerIndex player)
        {
            return IsConnectedChanged(player, BufferMode.Current);
        }

        /// <summary>
        /// Returns whether the connection has changed
        /// </summary>
        /// <param name="player">the player to test</param>
        /// <returns></returns>
        public bool IsConnectedChanged(PlayerIndex player, BufferMode mode)
        {
            GamePadState current;
            if (mode == BufferMode.Current)
            {
                current = _CurrentState[(int)player];
            }
            else
            {
                current = GamePad.GetState(player);
            }

            // True on the Update where a pad was plugged in or removed. With live mode, the live
            // state is compared with the snapshot before the latest Update.
            return current.IsConnected != _LastState[(int)player].IsConnected;
        }

        #endregion
    }
}
