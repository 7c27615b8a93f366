using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alretra.Rabbit.Graphics
{
    /// <summary>
    /// Draws the tree of ScreenElements below Root and shares one SpriteBatch between its elements
    /// </summary>
    public class GraphicsManager : DrawableGameComponent
    {
        private ScreenElement _Root = new ScreenElement();
        private SpriteBatch _SpriteBatch;
        private bool _SpriteBatchBegun;

        /// <summary>
        /// Returns the root of the element tree
        /// </summary>
        public ScreenElement Root
        {
            get { return _Root; }
        }

        /// <summary>
        /// Sets or returns whether the back buffer is cleared before drawing
        /// </summary>
        public bool ClearBuffer { get; set; }

        public GraphicsManager(Game game)
            : base(game)
        {
            ClearBuffer = true;
            game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            _SpriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        /// <summary>
        /// Loads the content of an element that is drawn before its content was loaded
        /// </summary>
        public void RequestLoad(ScreenElement element)
        {
            element.LoadContent(Game.Content, GraphicsDevice);
        }

        /// <summary>
        /// Returns the SpriteBatch of this frame, begun
        /// </summary>
        public SpriteBatch RequestSpriteBatch()
        {
            if (!_SpriteBatchBegun)
            {
                _SpriteBatch.Begin();
                _SpriteBatchBegun = true;
            }
            return _SpriteBatch;
        }

        /// <summary>
        /// Hands the SpriteBatch back; it stays begun for the next element
        /// </summary>
        public void FreeSpriteBatch()
        {
        }

        /// <summary>
        /// Ends the SpriteBatch, so everything requested so far is drawn
        /// </summary>
        public void EndSpriteBatch()
        {
            if (!_SpriteBatchBegun) { return; }
            _SpriteBatch.End();
            _SpriteBatchBegun = false;
        }

        public override void Draw(GameTime gameTime)
        {
            if (ClearBuffer)
            {
                GraphicsDevice.Clear(Color.CornflowerBlue);
            }
            _Root.CallDraw(this);
            EndSpriteBatch();
            base.Draw(gameTime);
        }
    }
}
