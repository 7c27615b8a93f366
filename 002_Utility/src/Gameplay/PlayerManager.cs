/*
 * Builds one GamePadPlayer per controller and keeps each player's Gamer in step with the static
 * sign-in and sign-out events, registering itself as a game component. One player can be marked
 * active. ActivePlayerChanged fires when another player, or none, is chosen, and also when the
 * active player's own gamer changes, which arrives through each player's GamerChanged event. Each
 * Update has every player's storage handle its pending requests.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Alretra.Rabbit.Gameplay
{
    /// <summary>
    /// Holds the four pad players and the active one
    /// </summary>
    public class PlayerManager : GameComponent
    {
        /// <summary>
        /// Indexed by (int)PlayerIndex, so there is one slot for each PlayerIndex value, One to
        /// Four.
        /// </summary>
        private GamePadPlayer[] _Players = new GamePadPlayer[4];
        private GamePadPlayer _ActivePlayer;

        /// <summary>
        /// Fired when another player becomes the active one, or the active player signs in or out
        /// </summary>
        public event GamePadPlayerEvent ActivePlayerChanged;

        public GamePadPlayer this[PlayerIndex index]
        {
            get { return _Players[(int)index]; }
        }

        /// <summary>
        /// Returns the active player, null if there is none
        /// </summary>
        public GamePadPlayer ActivePlayer
        {
            get { return _ActivePlayer; }
        }

        public PlayerManager(Game game)
            : base(game)
        {
            for (int i = 0; i < _Players.Length; i++)
            {
                _Players[i] = new GamePadPlayer((PlayerIndex)i);
                _Players[i].GamerChanged += new GamePadPlayerEvent(Player_GamerChanged);
            }
            // These events are static, so Dispose removes the handlers again; while attached, they
            // keep this manager reachable and keep calling it.
            SignedInGamer.SignedIn += SignedInGamer_SignedIn;
            SignedInGamer.SignedOut += SignedInGamer_SignedOut;
            game.Components.Add(this);
        }

        public IEnumerable<GamePadPlayer> ListPlayers()
        {
            return _Players;
        }

        public GamePadPlayer Resolve(PlayerIndex index)
        {
            return _Players[(int)index];
        }

        public void SetActivePlayer(PlayerIndex index)
        {
            ChangeActivePlayer(_Players[(int)index]);
        }

        public void ClearActivePlayer()
        {
            ChangeActivePlayer(null);
        }

        private void ChangeActivePlayer(GamePadPlayer player)
        {
            // Choosing the current player again, or clearing when no player is active, fires
            // nothing.
            if (_ActivePlayer == player) { return; }
            _ActivePlayer = player;
            FireActivePlayerChanged();
        }

        private void FireActivePlayerChanged()
        {
            if (ActivePlayerChanged != null)
            {
                ActivePlayerChanged(_ActivePlayer);
            }
        }

        private void Player_GamerChanged(GamePadPlayer player)
        {
            // Only gamer changes of the active player are passed on, with the active player as the
            // argument.
            if (player == _ActivePlayer)
            {
                FireActivePlayerChanged();
            }
        }

        private void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            // The gamer goes into the slot of its own controller, replacing any gamer held there.
            _Players[(int)e.Gamer.PlayerIndex].Gamer = e.Gamer;
        }

        private void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            GamePadPlayer player = _Players[(int)e.Gamer.PlayerIndex];
            // A sign-out clears the slot only while it still holds that same gamer, so it cannot
            // undo a newer sign-in on that controller.
            if (player.Gamer == e.Gamer)
            {
                player.Gamer = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            SignedInGamer.SignedIn -= SignedInGamer_SignedIn;
            SignedInGamer.SignedOut -= SignedInGamer_SignedOut;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Saves the stored items that ask for it
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            foreach (GamePadPlayer player in _Players)
            {
                player.Storage.HandleRequests();
            }
        }
    }
}
