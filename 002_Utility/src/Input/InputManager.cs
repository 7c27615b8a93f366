using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Alretra.Rabbit.Utility;

namespace Alretra.Rabbit.Input
{
    public class InputManager : GameComponent
    {
        private GamePadInput _pad = new GamePadInput();
        /// <summary>
        /// Gets or sets the active player index. GamePad ActivePlayer property is overridden.
        /// </summary>
        public PlayerIndex ActivePlayer
        {
            get { return _pad.ActivePlayer; }
            set { _pad.ActivePlayer = value; }
        }

        /// <summary>
        /// Gets or sets whether queries are made for the active player.
        /// If false, then queries are made for all players.
        /// queries overridden.
        /// </summary>
        public bool UseActivePlayer
        {
            get { return _pad.UseActivePlayer; }
            set { _pad.UseActivePlayer = value; }
        }

        /// <summary>
        /// Returns a reference to the Pad
        /// </summary>
        public GamePadInput Pad
        {
            get { return _pad; }
        }
        private KayboardInput _key = new KayboardInput();
        /// <summary>
        /// Null until the first InputManager is constructed; afterwards it holds the most recently
        /// constructed one.
        /// </summary>
        static InputManager _Intsance;
        public static InputManager Instance
        {
            get { return _Intsance; }
        }

        /// <summary>
        /// Returns a refernce to the KeyboardInput
        /// </summary>
        public KayboardInput Key
        {
            get { return _key; }
        }

        public InputManager(Game game)
            : base(game)
        {
            game.Components.Add(this);
            _Intsance = this;
        }

        public override void Update(GameTime gameTime)
        {
            // The open and close calls must use the same id string, or the timing is never closed.
            PerformanceMonitor.OpenBreakpoint("Input.Update");
            base.Update(gameTime);
            // Pad and keyboard snapshots are taken once per Update. Hit and release checks compare
            // against the previous snapshot, so a second refresh in one frame loses them.
            _pad.Update();
            _key.Update();
            PerformanceMonitor.CloseBreakpoint("Input.Update");
        }

        /// <summary>
        /// Debugging keys: F1 shows or hides the PerformanceMonitor
        /// </summary>
        public void UpdateDebugKeys()
        {
            if (_key.IsHit(Keys.F1))
            {
                AlretraRabbit.Instance.PerfMonEnabled = !AlretraRabbit.Instance.PerfMonEnabled;
            }
        }



    }
}
