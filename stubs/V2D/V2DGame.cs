// Stand-in for V2D's DDW.V2D.V2DGame (the Flash-to-XNA runtime's game class), written from its callers:
// it owns the graphics device manager, a sprite batch and the stage, and builds the screens on loading.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DDW.V2D
{
    public abstract class V2DGame : Game
    {
        protected GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;

        protected V2DGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
            CreateScreens();
        }

        protected virtual void CreateScreens()
        {
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}
