/*
 * Keeps a list of animations and, as a game component it adds to the game itself, calls Animate on
 * each once per Update with that frame's GameTime, in the order they were added.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Alretra.Rabbit.Animation
{
    /// <summary>
    /// Animates every registered animation once per update
    /// </summary>
    public class AnimationManager : GameComponent
    {
        private List<IAnimation> _Animations = new List<IAnimation>();

        private static AnimationManager _Instance;
        public static AnimationManager Instance
        {
            get { return _Instance; }
        }

        public AnimationManager(Game game)
            : base(game)
        {
            // The most recently constructed manager becomes Instance, while any earlier one stays
            // registered with its game.
            _Instance = this;
            game.Components.Add(this);
        }

        public void AddAnimation(IAnimation anim)
        {
            // Adding the same animation twice keeps one entry, so it still animates once per
            // update.
            if (_Animations.Contains(anim)) { return; }
            _Animations.Add(anim);
        }

        public void RemoveAnimation(IAnimation anim)
        {
            _Animations.Remove(anim);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Count is read on every pass, so an animation added from inside Animate also runs in
            // the same update.
            for (int i = 0; i < _Animations.Count; i++)
            {
                _Animations[i].Animate(gameTime);
            }
        }
    }
}
