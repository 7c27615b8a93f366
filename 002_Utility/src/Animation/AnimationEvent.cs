/*
 * Event data for OnPlay and OnStop, carrying the animation that raised the event.
 */
using System;

namespace Alretra.Rabbit.Animation
{
    public class AnimationEvent : EventArgs
    {
        public AnimationBase Animation { get; set; }

        public AnimationEvent(AnimationBase Anim)
        {
            this.Animation = Anim;
        }
    }
}
