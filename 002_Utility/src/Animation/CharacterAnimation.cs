/*
 * Drives a sprite's texture from named frame sequences. Each Sequence maps its elapsed time onto a
 * list of timed frames and writes the matching frame's texture into the shared Character sprite.
 * CharacterAnimation keeps the sequences by name and switches the active one in Play. It listens
 * to the active sequence's OnStop event to start a queued animation, or to fall back to
 * DefaultAnim when a non-looping sequence ends. Textures load lazily in Animate unless Preload is
 * called first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Alretra.Rabbit.Animation
{
    public class CharacterAnimation
    {
        /// <summary>
        /// Played by _Active_OnStop when a non-looping sequence stops and nothing is queued.
        /// </summary>
        private string _DefaultAnim = "idle";
        public string DefaultAnim
        {
            get
            {
                return this._DefaultAnim;
            }
            set
            {
                _DefaultAnim = value;
            }
        }


        private Graphics.Sprite _Character = null;
        public Graphics.Sprite Character
        {
            get { return _Character; }
            set
            {
                if (_Character == value)
                    return;

                // Every registered sequence gets the same sprite, so switching the active sequence
                // keeps writing textures to it.
                _Character = value;
                foreach (Sequence seq in _Sequences.Values)
                {
                    seq.Character = _Character;
                }
            }
        }

        /// <summary>
        /// Keyed by Sequence.Name; adding a second sequence under an existing name throws from
        /// Dictionary.Add.
        /// </summary>
        private Dictionary<string, Sequence> _Sequences = new Dictionary<string, Sequence>();
        
        private Sequence _Active = null;
        public Sequence Active
        {
            get { return _Active; }
        }
        /// <summary>
        /// Name queued by a non-immediate Play; an empty string means nothing is queued.
        /// </summary>
        private string _NextAnim = "";

        public CharacterAnimation()
        {
        }

        public void Play(string Name)
        {
            Play(Name, true);
        }

        /// <summary>
        /// With Imidiate true the running sequence is reset and the new one starts at once. With
        /// false the running sequence is told to stop at its end, and the name is queued for
        /// _Active_OnStop. Asking for the name that is already running does nothing, and an unknown
        /// name starts nothing.
        /// </summary>
        public void Play(string Name, bool Imidiate)
        {
            if(_Active != null)
            {
                // The handler is detached first so it does not stack on the same sequence; the
                // branches below reattach it where needed.
                _Active.OnStop -= _Active_OnStop;
                if (_Active.Active)
                {
                    if (_Active.Name == Name)
                        return;

                    if(Imidiate)
                    {
                        _Active.Reset();
                    }
                    else
                    {
                        _Active.StopOnEnd = true;
                        _NextAnim = Name;
                        _Active.OnStop += _Active_OnStop;
                    }
                }
            }

            if (_Sequences.ContainsKey(Name) == false)
                return;


            // With no active sequence, a non-immediate request also starts at once, since there is
            // nothing to wait for.
            if (Imidiate || _Active == null)
            {
                _NextAnim = "";
                _Active = _Sequences[Name];
                _Active.Play();
                _Active.OnStop += _Active_OnStop;
            }
        }

        /// <summary>
        /// Runs when the active sequence stops. A queued name wins over the default, and a looping
        /// sequence that stops with nothing queued stays stopped.
        /// </summary>
        private void _Active_OnStop(object sender, AnimationEvent e)
        {
            _Active.OnStop -= _Active_OnStop;
            if(_NextAnim != "")
            {
                Play(_NextAnim);
                _NextAnim = "";
            }
            else if(_Active.IsLooped == false)
            {
                Play(DefaultAnim);
            }
        }

        /// <summary>
        /// Builds back-to-back frames whose texture names follow the pattern below: {2} is
        /// CharName, {0} is AnimName and {1} is the frame index. Count 3 and TimePerFrame 0.1 give
        /// frames [0,0.1], [0.1,0.2] and [0.2,0.3], with LenghtInSec 0.3.
        /// </summary>
        public Sequence AddSequence(string CharName, string AnimName, int Count, float TimePerFrame)
        {
            Sequence seq = new Sequence();
            seq.Name = AnimName;
            seq.LenghtInSec = Convert.ToSingle(Count)*TimePerFrame;
            seq.Character = _Character;

            Frame last = null;
            for(int i=0; i< Count; i++)
            {
                float StartTime = 0;
                // Each frame starts where the previous one ended.
                if (last != null)
                    StartTime = last.End;
                last = seq.AddFrame(string.Format("Textures/Zombies/{2}/{0}/{2}_{0}{1}", AnimName, i, CharName), StartTime, TimePerFrame);
            }
            _Sequences.Add(seq.Name, seq);
            return seq;
        }

        public void AddSequence(Sequence seq)
        {
            // The sequence's own Character is overwritten with this object's sprite.
            seq.Character = this.Character;
            _Sequences.Add(seq.Name, seq);
        }

        /// <summary>
        /// Loading every frame texture now keeps Animate from loading them mid-playback.
        /// </summary>
        public void Preload()
        {
            foreach (Sequence seq in _Sequences.Values)
            {
                seq.Preload();
            }
        }


        public class Sequence : AnimationBase
        {
            public bool PlaySound { get; set; }
            public string SoundName { get; set; }

            private List<Frame> _Frames = new List<Frame>();

            public Graphics.Sprite Character { get; set; }

            public string Name { get; set; }

            public int FrameCount
            {
                get
                {
                    return _Frames.Count;
                }
            }


            public Frame this[int Pos]
            {
                get
                {
                    return _Frames[Pos];
                }
            }

            /// <summary>
            /// Sequences loop by default and register themselves with the global animation manager
            /// when created.
            /// </summary>
            public Sequence()
            {
                base.IsLooped = true;
                AlretraRabbit.Instance.AnimManager.AddAnimation(this);
                PlaySound = false;
            }

            private Frame _CurrentFrame = null;
            public override void Animate(Microsoft.Xna.Framework.GameTime time)
            {
                base.Animate(time);

                if (this.Character == null)
                    return;

                // base.CurrentTime is scaled by LenghtInSec, so it is treated as a fraction of the
                // sequence: 0.5 of a 0.3-second sequence gives 0.15 seconds.
                float TimeSecAbs = base.CurrentTime * base.LenghtInSec;

                bool ResetFrame = false;

                // The frame is looked up only when none is cached or the time has left the cached
                // frame's range.
                if(_CurrentFrame == null)
                {
                    ResetFrame = true;
                }
                else if (_CurrentFrame.Start > TimeSecAbs || _CurrentFrame.End < TimeSecAbs)
                {
                    ResetFrame = true;
                }

                if (ResetFrame)
                {
                    _CurrentFrame = Lookup(TimeSecAbs);
                    // When no frame covers the time, as in an empty sequence, the sprite keeps its
                    // previous texture.
                    if (_CurrentFrame != null)
                    {
                        if (_CurrentFrame.Texture2D == null)
                            _CurrentFrame.LoadTexture();

                        Character.Texture2D = _CurrentFrame.Texture2D;
                    }
                }
            }

            public Frame AddFrame(string Name, float Start, float Lenght)
            {
                Frame frame = new Frame();
                frame.Start = Start;
                frame.Lenght = Lenght;
                frame.Texture = Name;
                _Frames.Add(frame);

                // LenghtInSec only grows here, so it stays at least as large as the latest frame
                // end.
                float EndTime = Start + Lenght;
                if (LenghtInSec < EndTime)
                    LenghtInSec = EndTime;

                return frame;
            }

            /// <summary>
            /// Appends a copy of another frame, starting at the current end of this sequence. The
            /// loaded texture is not copied, so it loads on first use.
            /// </summary>
            public Frame CopyAppend(Frame right)
            {
                Frame frame = new Frame();
                frame.Start = LenghtInSec;
                frame.Lenght = right.Lenght;
                frame.Texture = right.Texture;
                _Frames.Add(frame);

                float EndTime = frame.Start + frame.Lenght;
                if (LenghtInSec < EndTime)
                    LenghtInSec = EndTime;

                return frame;
            }

            /// <summary>
            /// Linear scan with inclusive bounds; at a shared boundary such as 0.1, the earlier
            /// frame wins.
            /// </summary>
            public Frame Lookup(float Time)
            {
                foreach(Frame frame in _Frames)
                {
                    if(Time >= frame.Start && Time <= frame.End)
                        return frame;
                }
                return null;
            }

            public void Preload()
            {
                foreach (Frame frame in _Frames)
                {
                    frame.LoadTexture();
                }
            }

            public override void Play()
            {
                base.Play();
                // Sound plays only when PlaySound was set; the constructor leaves it off.
                if (PlaySound)
                {
                    SoundManager sm = AlretraRabbit.Instance.SoundManager;
                    sm.Play(SoundName, true);
                }
            }

            public Frame GetFrame(int Pos)
            {
                return _Frames[Pos];
            }
        }

        public class Frame
        {
            private float _Start;
            public float Start
            {
                get { return _Start; }
                set { _Start = value; }
            }

            private float _End;
            public float End
            {
                get { return _End; }
                set { _End = value; }
            }

            /// <summary>
            /// Setting Lenght moves End relative to the current Start, so Start must be set first,
            /// as AddFrame and CopyAppend do. Changing Start later keeps End and so alters Lenght.
            /// </summary>
            public float Lenght
            {
                get
                {

                    return _End - _Start;
                }
                set
                {
                    _End = _Start + value;
                }
            }

            public string Texture;
            public Texture2D Texture2D;

            /// <summary>
            /// Loads through the game's content manager using the Texture asset name.
            /// </summary>
            public void LoadTexture()
            {
                Texture2D = AlretraRabbit.Instance.Game.Content.Load<Texture2D>(Texture);
            }
        }

    }
}
