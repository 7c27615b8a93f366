/*
 * Flashes an element's color toward FleshColor and back. Play records the element's current color,
 * and each Animate call blends from that recorded color to FleshColor by a weight that
 * AnimationCurve gives for the base timer's CurrentTime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alretra.Rabbit.Animation
{
    public class FlashColorAnimation : ElementAnimator
    {
        private Color _ElementColor;
        public Curve AnimationCurve { get; set; }
        public Color FleshColor { get; set; }
        public FlashColorAnimation(float Time) : base (Time)
        {
            AnimationCurve = new Curve();
            // The keys rise from 0 to 1 at 0.5 and fall back to 0 at 1.0, so a CurrentTime of 0.5
            // shows full FleshColor and 0 or 1 shows the recorded color.
            AnimationCurve.Keys.Add(new CurveKey(0.0f,0.0f));
            AnimationCurve.Keys.Add(new CurveKey(0.5f, 1.0f));
            AnimationCurve.Keys.Add(new CurveKey(1.0f, 0.0f));

            AnimationCurve.ComputeTangents(CurveTangent.Smooth);
        }


        public override void Play()
        {
            // The color is recorded before base.Play runs, so every blend starts from the color
            // the element had when the flash began.
            if (Element != null)
                _ElementColor = Element.LocalColor;
            base.Play();
        }

        public override void Animate(GameTime time)
        {
            base.Animate(time);

            if (Element == null)
                return;

            // set the color to the lerjed color. 
            Element.LocalColor = Color.Lerp(_ElementColor, FleshColor, AnimationCurve.Evaluate(CurrentTime));
        }
    }
}
