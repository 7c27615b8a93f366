/*
 * Sets up the game: the content root, a gamer services component, an AlretraRabbit built from this
 * game and its graphics manager, and a preferred back buffer of 1280 by 720.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DDW.V2D;
using Alretra.Rabbit.Graphics;

namespace Alretra.Rabbit
{
    public class AlretraGame : V2DGame
    {
        GraphicsDeviceManager _graphics;
        AlretraRabbit _Rabbit;
        Microsoft.Xna.Framework.GamerServices.GamerServicesComponent _GameServicesComponent;

        public AlretraGame()
        {
            _graphics = graphics;

            this.Content.RootDirectory = "Content";
            // The gamer services component lets the Guide, which the storage selector relies on,
            // work.
            _GameServicesComponent = new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this);
            Components.Add(_GameServicesComponent);
            _Rabbit = new AlretraRabbit(this, _graphics,"AlretraGame");


            _graphics.PreferredBackBufferHeight = 720;
            _graphics.PreferredBackBufferWidth = 1280;
        }
    }
}
