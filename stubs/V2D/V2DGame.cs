// Stand-in for V2D's DDW.V2D.V2DGame (the Flash-to-XNA runtime's game class), written from its callers:
// it owns the graphics device manager, a sprite batch and the stage, builds the screens after loading the
// content, updates the stage and draws it below the game components.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DDW.Display;

namespace DDW.V2D
{
    public abstract class V2DGame : Game
    {
        public static Stage stage;
        protected GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;

        protected V2DGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            stage = new Stage();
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

        protected override void Update(GameTime gameTime)
        {
            stage.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
            stage.Draw(spriteBatch);
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
