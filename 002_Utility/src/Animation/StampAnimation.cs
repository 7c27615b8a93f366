/*
 * Gives an element a stamp effect. Play enlarges it and may play a sound, and each Animate call
 * then shrinks it toward TargetScale as CurrentTime rises.
 */
using Microsoft.Xna.Framework;

namespace Alretra.Rabbit.Animation
{
    public class StampAnimation : ElementAnimator
    {
        static readonly Vector2 MaxScale = new Vector2(3, 3);
        public Vector2 TargetScale { get; set; }
        public string SoundName = "fx_stamp";
        public bool PlaySound = true;

        public StampAnimation(float Time) : base (Time)
        {
            TargetScale = Vector2.One;
        }

        public override void Animate(GameTime time)
        {
            base.Animate(time);

            // With TargetScale One and CurrentTime 0.25, each axis is 1 + 3 * 0.75 = 3.25; at
            // CurrentTime 1 the scale equals TargetScale.
            Element.LocalScale = TargetScale + MaxScale * (1 - CurrentTime);
        }

        public override void Play()
        {
            // The scale and sound are set only when the animation is not already running and the
            // element is enabled, but base.Play is called in every case.
            if (!Active && Element.Enabled)
            {
                Element.LocalScale = Vector2.One + MaxScale;
                if(PlaySound)
                    AlretraRabbit.Instance.SoundManager.Play(SoundName);
            }

            base.Play();
        }

    }

}
