/*
 * Holds GUI controls and, as a game component that adds itself to the game, updates each enabled
 * control on every game update, passing the shared InputManager instance.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Alretra.Rabbit.Graphics;
using Alretra.Rabbit.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Alretra.Rabbit;

namespace Alretra.Rabbit.Gui
{
    public class GuiManager : GameComponent
    {
        private List<IGuiControl> _Controls = new List<IGuiControl>();

        public GuiManager(Game game)
            : base(game)
        {
            game.Components.Add(this);
        }

        public void Add(IGuiControl control)
        {
            _Controls.Add(control);
        }

        public void Remove(IGuiControl control)
        {
            _Controls.Remove(control);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // While the platform Guide is shown, no control is updated.
            if (Guide.IsVisible)
            {
                return;
            }
            // Adding or removing a control from inside a control's Update throws, since the list
            // is being enumerated here.
            foreach (IGuiControl control in _Controls)
            {
                if (control.Enabled)
                {
                    control.Update(InputManager.Instance);
                }
            }
        }
    }
}
