/*
 * Defines the interface animations share: an Active flag, a per-frame Animate step and a Play call
 * that starts them.
 */
using Microsoft.Xna.Framework;

namespace Alretra.Rabbit.Animation
{
    public interface IAnimation
    {
        bool Active { get; }
        void Animate(GameTime time);
        void Play();
    }
}
