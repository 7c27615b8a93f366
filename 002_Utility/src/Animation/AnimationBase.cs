/*
 * Drives a time-based animation as a progress value from 0 to 1. Animate advances it by each
 * frame's elapsed game time divided by the length in ticks. Instances join
 * AnimationManager.Instance when constructed and leave it in Dispose. Play, Reset and the
 * end-of-run branch in Animate change Active, and its setter raises OnPlay or OnStop only when the
 * value really changes. Looping wraps the progress, Bounce flips IsReverse so CurrentTime runs
 * backward, and subclasses read CurrentTime or ScaledTime after calling base.Animate.
 */
using System;
using Microsoft.Xna.Framework;

namespace Alretra.Rabbit.Animation
{
    public class AnimationBase : IAnimation
    {
        public bool IsLooped { get; set; }
        public bool IsReverse { get; set; }
        public bool Bounce { get; set; }

        public long LenghtInTick { get; set; }
        public float LenghtInSec
        {
            get
            {
                // Ticks are 100 ns each, so 15,000,000 ticks read as 1.5 seconds.
                return Convert.ToSingle(LenghtInTick) / TimeSpan.TicksPerSecond;
            }
            set
            {
                LenghtInTick = Convert.ToInt64(value * TimeSpan.TicksPerSecond);
            }
        }

        public bool StopOnEnd { get; set; }

        public event EventHandler<AnimationEvent> OnPlay;
        public event EventHandler<AnimationEvent> OnStop;

        public float CurrentTime
        {
            get 
            {
                if (IsReverse)
                {
                    // Reversal only mirrors the reported value; the stored progress still counts
                    // up from 0 to 1.
                    return 1 - _CurrentTime;
                }
                return _CurrentTime;
            }
        }

        protected float ScaledTime
        {
            get
            {
                return CurrentTime * LenghtInSec;
            }
        }

        private float _CurrentTime;

        private bool _Active;
        public virtual bool Active
        {
            get { return _Active; }
            set 
            {
                if (this._Active == value) { return; }
                _Active = value;
                if (value) { TriggerOnPlay(); }
                else { TriggerOnStop(); }
            }
        }

        public AnimationBase()
        {
            AnimationManager.Instance.AddAnimation(this);
            LenghtInSec = 1.0f;
        }

        public AnimationBase(float Time) : this(){
            LenghtInSec = Time;
        }
        #region - Functions  -
        public virtual void Animate(GameTime time)
        {
            if (!Active) { return; }

            // Example: a 2 s length is 20,000,000 ticks, so a 1/60 s frame of about 166,667 ticks
            // adds about 0.0083.
            _CurrentTime += Convert.ToSingle(time.ElapsedGameTime.Ticks) / Convert.ToSingle(LenghtInTick);
            
            if (_CurrentTime > 1.0f)
            {
                // A one-shot run, or a looped run with StopOnEnd set, stops and clamps to exactly
                // 1, which Play later detects in order to restart. StopOnEnd is cleared so the
                // next run loops again.
                if (IsLooped == false || StopOnEnd)
                {
                    StopOnEnd = false;
                    Active = false;
                    _CurrentTime = 1.0f;
                }
                else
                {
                    // Subtracting keeps the overshoot, so 1.02 wraps to 0.02 rather than to 0.
                    _CurrentTime -= 1.0f;
                }

                // This is checked after either branch, so a bouncing loop flips direction even on
                // the run that StopOnEnd ends.
                if (Bounce & IsLooped)
                {
                    IsReverse = !IsReverse;
                }
                
            }
        }

        public virtual void Play()
        {
            if (Active) { return; }

            // A finished run sits at exactly 1, so restarting it begins again from 0, and a
            // bouncing animation plays back the other way.
            if (Active == false && _CurrentTime == 1)
            {
                _CurrentTime = 0;
                if (Bounce)
                {
                    IsReverse = !IsReverse;
                }
            }
            Active = true;
        }

        public virtual void Reset()
        {
            _CurrentTime = 0;
            IsReverse = false;
            Active = false;
            StopOnEnd = false;
        }

        

        #endregion

        #region - Events handlers -

        private void TriggerOnPlay()
        {
            if (OnPlay == null) { return; }
            OnPlay(this, new AnimationEvent(this));
        }

        private void TriggerOnStop()
        {
            if (OnStop == null) { return; }
            OnStop(this, new AnimationEvent(this));
        }

        #endregion

        #region - IDispose -

        public void Dispose()
        {
            AnimationManager.Instance.RemoveAnimation(this);
        }
        #endregion
    }
}
