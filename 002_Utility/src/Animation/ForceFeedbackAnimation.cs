/*
 * Plays a vibration envelope on one gamepad. A curve through keys at (0,0), InTime, OutTime and
 * (1,0) maps the animation's CurrentTime to a force, and Animate sends that force to both motors
 * each frame. MaxForce sets the height of the two middle keys, and InTime and OutTime move them
 * along the 0 to 1 time axis.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Alretra.Rabbit.Animation
{
    public class ForceFeedbackAnimation : AnimationBase
    {
        public PlayerIndex Player { get; set; }

        /// <summary>
        /// Describes the maximum Force over time
        /// </summary>
        private Curve _Animation = new Curve();

        #region - Convenience props -

        public float MaxForce
        {
            get { return _MaxBegin.Value; }
            // Both plateau keys share one value so the force stays flat between InTime and
            // OutTime; the getter reads only the first key.
            set { _MaxBegin.Value = value; _MaxEnd.Value = value; }
        }

        public float InTime
        {
            get { return _MaxBegin.Position; }
            set
            {
                // CurveKey positions are read-only, so moving a key means removing it and adding a
                // replacement that keeps its value.
                CurveKey newKey = new CurveKey(value, _MaxBegin.Value);
                _Animation.Keys.Remove(_MaxBegin);
                _Animation.Keys.Add(newKey);
                _MaxBegin = newKey;
            }
        }

        public float OutTime
        {
            get { return _MaxEnd.Position; }
            set 
            {
                CurveKey newKey = new CurveKey(value, _MaxEnd.Value);
                _Animation.Keys.Remove(_MaxEnd);
                _Animation.Keys.Add(newKey);
                _MaxEnd = newKey;
            }
        }

        private CurveKey _Start, _End, _MaxBegin, _MaxEnd;

        public ForceFeedbackAnimation()
        {
            _Start = new CurveKey(0.0f, 0.0f);
            _End = new CurveKey(1.0f, 0.0f);

            _MaxBegin = new CurveKey(0.5f, 1.0f);
            _MaxEnd = new CurveKey(0.5f, 1.0f);

            _Animation.Keys.Add(_Start);
            _Animation.Keys.Add(_MaxBegin);
            _Animation.Keys.Add(_MaxEnd);
            _Animation.Keys.Add(_End);
        }

        public override void Animate(GameTime time)
        {
            // The vibration is set even while the animation is inactive. A run stopped at progress
            // 1, or reversed back to 0, lands on a zero key and turns the motors off.
            base.Animate(time);
            float i = _Animation.Evaluate(CurrentTime);
            GamePad.SetVibration(Player,i,i);
        }
        #endregion
    }
}
