using Microsoft.Xna.Framework;
using Alretra.Rabbit.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Alretra.Rabbit.Input;
using Alretra.Rabbit.Gameplay;
using Alretra.Rabbit.Audio;
using Alretra.Rabbit.Animation;
using Alretra.Rabbit.Gui;
using Alretra.Rabbit.Utility;
using Alretra.Rabbit.Plugin;

using Microsoft.Xna.Framework.Input;



namespace Alretra.Rabbit
{
    /// <summary>
    /// Root game component. The constructor adds itself to Game.Components and becomes the static
    /// Instance, so other code can reach every manager through AlretraRabbit.Instance.
    /// </summary>
    public class AlretraRabbit : DrawableGameComponent
    {
        #region Members
        private string _GameName;

        private GraphicsDeviceManager _Graphics;
        private GraphicsManager _GraphicsManager;
        private InputManager _Input;
        private PlayerManager _PlayerManager;
        private SoundManager _SoundManager;
        private GuiManager _Gui;
        private AnimationManager _AnimManager;
        private StorageManager _StorageManager;
        private PluginManager _PluginManager;

        /// <summary>
        /// Holds the most recently constructed AlretraRabbit. A second construction replaces the
        /// first.
        /// </summary>
        private static AlretraRabbit _Instance;


        PerformanceMonitor _PerfMon;

        #endregion

        #region Access

        /// <summary>
        /// Sets or Returns the name of this game
        /// </summary>
        public string GameName
        {
            get { return _GameName; }
            set { _GameName = value; }
        }

        /// <summary>
        /// Returns the GraphicsDeviceManager instance
        /// </summary>
        public GraphicsDeviceManager Graphics
        {
            get { return _Graphics; }
        }

        /// <summary>
        /// Returns the GraphicsManager instance
        /// </summary>
        public GraphicsManager GraphicsManager
        {
            get { return _GraphicsManager; }
        }

        /// <summary>
        /// Returns the InputManager instance
        /// </summary>
        public InputManager Input
        {
            get { return _Input; }
        }

        /// <summary>
        /// Returns the PlayerManager instance
        /// </summary>
        public PlayerManager PlayerManager
        {
            get { return _PlayerManager; }
        }

        /// <summary>
        /// Returns the SoundManager instance
        /// </summary>
        public SoundManager SoundManager
        {
            get { return _SoundManager; }
        }

        /// <summary>
        /// Returns the GuiManager instance
        /// </summary>
        public GuiManager Gui
        {
            get { return _Gui; }
        }

        /// <summary>
        /// Returns the AnimationManager instance
        /// </summary>
        public AnimationManager AnimManager
        {
            get { return _AnimManager; }
        }

        /// <summary>
        /// Returns the StorageManager instance
        /// </summary>
        public StorageManager StorageManager
        {
            get { return _StorageManager; }
        }

        /// <summary>
        /// Returns the default instance
        /// </summary>
        public static AlretraRabbit Instance
        {
            get { return _Instance; }
        }

        public PerformanceMonitor PerfMon
        {
            get
            {
                return _PerfMon;
            }
        }

        /// <summary>
        /// Defaults to false. Setting it true before LoadContent has run makes Draw dereference a
        /// null _PerfMon.
        /// </summary>
        public bool PerfMonEnabled
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the AlretraRabbit class.
        /// This should be the first component that is created and it sets it as its default instance
        /// </summary>
        /// <param name="Game">The parents game instance</param>
        /// <param name="graphics">The graphics device</param>
        /// <param name="Name">The name of this game</param>
        public AlretraRabbit(Game Game, GraphicsDeviceManager graphics, string Name) : base(Game)
        {
            _GameName = Name;
            // Assigned before any manager is built. PlayerStorage reads Instance.GameName to name
            // its storage container.
            _Instance = this;



            Game.Components.Add(this);
            _GraphicsManager = new GraphicsManager(Game);
            _Input = new InputManager(Game);
            _PlayerManager = new PlayerManager(Game);
            _Gui = new GuiManager(Game);
            _AnimManager = new AnimationManager(Game);
            _SoundManager = new SoundManager(Game);
            _PluginManager = new PluginManager(Game);
            _StorageManager = new StorageManager(Game);
            _Graphics = graphics;

            // GameServiceContainer.AddService throws if a GraphicsDeviceManager service is already
            // registered, so only one AlretraRabbit can be built per Game.
            Game.Services.AddService(typeof(GraphicsDeviceManager), graphics);
        }

        protected override void LoadContent()
        {
            Preloader.Preload(Game.Content);
            GraphicsManager.Root.LoadContent(Game.Content, Game.GraphicsDevice);
            // The monitor only exists after content loads and needs the "Fonts/Default" SpriteFont
            // asset. Content.Load throws if that asset is missing.
            _PerfMon = new PerformanceMonitor(GraphicsDevice, Game.Content.Load<SpriteFont>("Fonts/Default"));
        }

        /// <summary>
        /// Called to unload any unmanaged content
        /// </summary>
        protected override void UnloadContent()
        {
            Preloader.Unload();
        }

        

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            if (PerfMonEnabled)
            {
                // Drawn in this component's own draw slot. Components with a higher DrawOrder draw
                // over it.
                _PerfMon.Draw();
            }
        }

        
    }
}
