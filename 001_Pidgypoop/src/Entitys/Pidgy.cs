/*
 * The player bird. Each Update reads keyboard and gamepad input, turns steering into a rotation
 * rate and heading, and derives a speed vector from that heading with gravity, damping and a speed
 * cap. It drives the Box2D body only vertically while X stays fixed at the start position. It also
 * fires pooled Poop objects and manages boost charges, health, invulnerability, a death timer, and
 * frame-counted correction states for a bird that is stuck heading backward or against the ground.
 * InitPoop must run before TryPoop or UpdatePoop, which share the poop cache, and Reset restores
 * the bird after death.
 */
using System;
using Alretra.Rabbit;
using DDW.V2D;
using Alretra.Pidgypoop.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using V2DRuntime.Components;
using Alretra.Rabbit.Utility;
using Alretra.Pidgypoop;
using Box2D.XNA;
using DDW.Display;

namespace Alretra.Pidgypoop.Entitys
{
    public class Pidgy : Movable
    {
        private static float TwoPI = Convert.ToSingle(Math.PI * 2.0);
        private static float HalfPI = Convert.ToSingle(Math.PI / 2.0);
        private Vector2 _FakeGrav = new Vector2(0f, 15f);
        private float RotAccel = 2f;
        /// <summary>
        /// Boost raises MaxSpeed to 50 for a moment, and Update lowers it back to this floor of 15.
        /// </summary>
        private float MaxSpeed = 15f;
        private float MaxRotSpeed = 2f;
        private float InvulTime = 1f;
        private ObjectCache<Poop> _PoopCache;
        private bool _PoopStartIsOn;
        private PidgyAnim _AnimState = PidgyAnim.Undef;
        private float _RotSpeed;
        private float _Rotation;
        private float _DeathTime;
        private float DeathTimeMax = 2f;
        private float _InvulTimer;
        private Vector2 _StartPos;
        public int Hp { get; set; }
        public int MaxHp { get; set; }
        /// <summary>
        /// Stays true through the death animation until _DeathTime passes DeathTimeMax (2 seconds),
        /// so the bird still counts as alive briefly after Die.
        /// </summary>
        public bool IsAlive { get { return _AnimState != PidgyAnim.Death || _DeathTime < DeathTimeMax; } }
        public Vector2 FakeGrav { get { return _FakeGrav; } set { _FakeGrav = value; } }
        public float RotAccelConfig { get { return RotAccel; } set { RotAccel = value; } }
        public float MaxSpeedConfig { get { return MaxSpeed; } set { MaxSpeed = value; } }
        public float MaxRotSpeedConfig { get { return MaxRotSpeed; } set { MaxRotSpeed = value; } }
        public float RotaionDBG { get { return _Rotation; } }

        #region Poop config
        
        private TimeSpan _LastPoop = new TimeSpan(0L);
        private float _PoopDelay = 0.015f; //time that elapses between shots in seconds
        private float _PoopMax = 1f; //max ammount 
        /// <summary>
        /// Poop ammo refills 1.15 per second and each shot costs 0.03. Update clamps it to [0.15,
        /// 1] every frame, so firing never fully empties it.
        /// </summary>
        private float _PoopAmmount = 1f;
        private float _PoopUse = 0.03f;
        private float _PoopRestore = 1.15f;
        private float _PoopMin = 0.15f; //min ammount
        #endregion

        #region Boost stuff
        public float Boost = 0f;
        public float BoostCharge = 3f;
        /// <summary>
        /// Remembers whether a boost button was held last frame, so a boost fires only on the press
        /// edge and not on every frame the button is held.
        /// </summary>
        private bool SpaceLastUpdate = false;
        #endregion

        #region Bugfix arameters
        /// <summary>
        /// States of the heading correction in Update. back counts frames of a backward heading,
        /// stabilize turns the bird back, and stand blocks left steering while stuck at the ground.
        /// </summary>
        private enum eDirection { none, stand, stabilize, back };
        private eDirection Direction = eDirection.none;
        private int DirCounter = 0;
        private float RotCounter = 0f;
        private float FallTimer = 30f;
        #endregion

        public Pidgy(Texture2D Texture, V2DInstance inst)
             : base(Texture, inst)
        {
            Scale = Vector2.One*.35f;
            groupIndex = -1;
            // The constructor position becomes the fixed horizontal position and the respawn point
            // used by Reset.
            _StartPos = Position;

            MaxHp = 5;
            Hp = MaxHp;
        }

        /// <summary>
        /// Raised through PlayheadWrap of child containers; a wrapped Hit animation returns to Fly.
        /// </summary>
        private void OnAnimEnd(DisplayObjectContainer sender)
        {
            if (_AnimState == PidgyAnim.Hit) 
            {
                SetAnim(PidgyAnim.Fly);
            }
        }

        /// <summary>
        /// Death cannot be left through this method, Hit cannot be replaced by Poop, and setting
        /// the current animation again is a no-op, so PlaySubAnim runs only on a real change. The
        /// enum value doubles as the sub-animation index.
        /// </summary>
        public void SetAnim(PidgyAnim anim)
        {
            if(_AnimState == PidgyAnim.Death)
                return;

            if (_AnimState == PidgyAnim.Hit && anim == PidgyAnim.Poop)
                return;

            if (_AnimState == anim)
                return;

            _AnimState = anim;

            PlaySubAnim((uint)anim);
        }

        private void ClearAnim(PidgyAnim anim)
        {
            if(_AnimState == anim)            
                SetAnim(PidgyAnim.Fly);            
        }

        public override void Initialize()
        {
            base.Initialize();
            // Hooks the wrap event of every child container so OnAnimEnd sees the end of the Hit
            // animation; DestroyElement removes the same handlers.
            foreach (var item in this)
            {
                if (item.GetType().IsSubclassOf(typeof(DisplayObjectContainer)))
                {
                    DisplayObjectContainer cont = (DisplayObjectContainer)item;
                    cont.PlayheadWrap += OnAnimEnd;
                }
            }
        }

        public override void DestroyElement(DisplayObject obj)
        {
            // Unhooks the handlers before base.DestroyElement so the destroyed children no longer
            // call back into this bird.
            foreach (var item in this)
            {
                if (item.GetType().IsSubclassOf(typeof(DisplayObjectContainer)))
                {
                    DisplayObjectContainer cont = (DisplayObjectContainer)item;
                    cont.PlayheadWrap -= OnAnimEnd;
                }
            }
            base.DestroyElement(obj);
        }

        public void InitPoop()
        {
            // Creates 100 poops from the BasePoop definition up front. Each poop stores its slot
            // index so UpdatePoop can free exactly that slot.
            _PoopCache = new ObjectCache<Poop>(100);
            for (int i = 0; i < 100; i++)
            {
                Poop poop = Poop.BasePoop.Create<Poop>();
                poop.CacheIndex = i;
                _PoopCache.Push(poop, i);
            }
        }

        public override void  Update(GameTime gameTime)
        {
            PerformanceMonitor.OpenBreakpoint("Pidgy.update");

            // The first Update moves from Undef to Fly, which plays the fly sub-animation.
            if (_AnimState == PidgyAnim.Undef)
                SetAnim(PidgyAnim.Fly);

            if (_AnimState == PidgyAnim.Death)
            {
                // The death timer accumulates; once it passes 2 seconds the animation is stopped
                // and IsAlive turns false.
                _DeathTime += GameTimeExtend.timeElapsedBufferd;
                if (_DeathTime > DeathTimeMax)
                {
                    StopAll();
                }
            }

            // The horizontal position is pinned every frame, so the bird only moves vertically.
            Position = new Vector2(_StartPos.X, Position.Y);

            _PoopAmmount += _PoopRestore* GameTimeExtend.timeElapsedBufferd;
            if (_PoopAmmount > _PoopMax)
            {
                _PoopAmmount = _PoopMax;
            }
            if (_PoopAmmount < _PoopMin)
            {
                _PoopAmmount = _PoopMin;
            }

            KeyboardState kbs = Keyboard.GetState();

            // speed is the magnitude of the previous frame's speed vector. It is floored at 0.001
            // because the counter rotation below divides by it.
            float speed = Speed.Length();
            if (speed <= 0f)
                speed = 0.001f;

            // Update rotation speed according to curent front direction
            _RotSpeed *= 0.05f * GameTimeExtend.timeElapsedBufferd;
            #region Check input and update rotation direction

            // Ctrl or any right-stick deflection fires. Releasing both clears the Poop animation
            // and re-arms the start sound in TryPoop.
            if (kbs.IsKeyDown(Keys.LeftControl) || kbs.IsKeyDown(Keys.RightControl) || AlretraRabbit.Instance.Input.Pad.GetRightThumbDir().Length() > 0)
            {
                TryPoop(gameTime);
            }
            else
            {
                ClearAnim(PidgyAnim.Poop);
                _PoopStartIsOn = false;
            }

            // Read left thumbstick
            if (_AnimState != PidgyAnim.Death)
            {
                Vector2 dir = AlretraRabbit.Instance.Input.Pad.GetLeftThumbDir();
                // Turning left lowers _RotSpeed. The keyboard applies a fixed RotAccel per second,
                // and the pad scales by a stick axis. The whole branch does nothing while
                // Direction is stand.
                if (AlretraRabbit.Instance.Input.Pad.IsPressed(Buttons.DPadUp) || AlretraRabbit.Instance.Input.Pad.IsPressed(Buttons.LeftTrigger) || kbs.IsKeyDown(Keys.Left))
                {
                    if (Direction != eDirection.stand)
                    {
                        // keyboard override
                        if (kbs.IsKeyDown(Keys.Left))
                        {
                            _RotSpeed -= RotAccel * GameTimeExtend.timeElapsedBufferd;
                        }
                        else
                        {
                            // Build the bigest axis ( x or y inverted)
                            float rot = 0f - dir.X;
                            // The pad uses the larger of -dir.X and dir.Y. For example, dir (-0.5,
                            // 0.8) gives max(0.5, 0.8) = 0.8.
                            if (dir.Y > rot)
                                rot = dir.Y;
                            _RotSpeed -= (rot) * RotAccel * GameTimeExtend.timeElapsedBufferd;
                        }
                    }
                }
                else if (AlretraRabbit.Instance.Input.Pad.IsPressed(Buttons.DPadDown) || AlretraRabbit.Instance.Input.Pad.IsPressed(Buttons.RightTrigger) || kbs.IsKeyDown(Keys.Right))
                {
                    // keyboard override
                    if (kbs.IsKeyDown(Keys.Right))
                    {
                        _RotSpeed += RotAccel * GameTimeExtend.timeElapsedBufferd;
                    }
                    else
                    {
                        // Build the bigest axis ( x or y)
                        float rot = 0f - dir.Y;
                        // The right turn mirrors the left with max(-dir.Y, dir.X); for example,
                        // dir (0.6, -0.2) gives max(0.2, 0.6) = 0.6. Unlike the left turn, it is
                        // not blocked in the stand state.
                        if (dir.X > rot)
                            rot = dir.X;
                        _RotSpeed += (rot) * RotAccel * GameTimeExtend.timeElapsedBufferd;
                    }
                }
                #endregion


                #region Boost
                // Check input  ( count boost in seconds )
                if (AlretraRabbit.Instance.Input.Pad.IsPressed(Buttons.A) || AlretraRabbit.Instance.Input.Pad.IsPressed(Buttons.B) || kbs.IsKeyDown(Keys.Space))
                {
                    // On a fresh press, one charge or more sets Boost to 1, raises the cap to 50
                    // and spends a charge. A press without a charge still marks the button as
                    // held.
                    if (!SpaceLastUpdate)
                    {
                        if (BoostCharge >= 1.0f)
                        {
                            Boost = 1f;
                            MaxSpeed = 50f;
                            BoostCharge -= 1f;
                            AlretraRabbit.Instance.SoundManager.Play("fx_player_flap");

                        }
                        SpaceLastUpdate = true;
                    }
                }
                else
                {
                    SpaceLastUpdate = false;
                }

                // Update boost in seconds
                if (Boost > 0f)
                {
                    SetAnim(PidgyAnim.Boost);
                    // adjust the speed vector ( wanna go faster up/down )
                    speed += 16f * GameTimeExtend.timeElapsedBufferd;

                    // Boost drains 3 per second, so one boost lasts about 1/3 second, and while it
                    // lasts 16 per second is added to the speed magnitude.
                    Boost -= GameTimeExtend.timeElapsedBufferd * 3f;

                    // applies the rotation with the boost
                    _Rotation -= 0.005f;
                }
                else
                {
                    // Without boost, the cap falls 100 per second back to 15, so from 50 it
                    // settles after 0.35 seconds.
                    MaxSpeed -= (100f* GameTimeExtend.timeElapsedBufferd);
                    if (MaxSpeed < 15f)
                        MaxSpeed = 15f;

                    ClearAnim(PidgyAnim.Boost);
                }

                // Charges refill at 1 per second only while below 1. After the three starting
                // charges are spent, only one comes back.
                if (BoostCharge < 1f)
                    BoostCharge += 1f * GameTimeExtend.timeElapsedBufferd;
                #endregion

                #region Cap rotation

                // The rotation rate is capped to ±MaxRotSpeed, 2 by default.
                if (_RotSpeed < -MaxRotSpeed)
                {
                    _RotSpeed = - MaxRotSpeed;
                }
                if (_RotSpeed > MaxRotSpeed)
                {
                    _RotSpeed = MaxRotSpeed;
                }

                #region Clamp rotation
                // A single wrap step keeps _Rotation within [0, 2π] as long as it moved less than
                // a full turn since the last wrap.
                if (_Rotation < 0)
                {
                    _Rotation += TwoPI;
                }
                if (_Rotation > TwoPI)
                {
                    _Rotation -= TwoPI;
                }
                #endregion

                #endregion
            }
            else
            {
                // During death the heading and turn rate are zeroed each frame, so steering has no
                // effect.
                _Rotation = 0;
                _RotSpeed = 0;
            }

            #region Apply counter rotation
            // Counter rotation pulls the heading toward π/2, where the speed vector points
            // straight down the screen: inside (π/2, 3π/2) the rate is lowered, elsewhere it is
            // raised. The pull is RotAccel*0.02 + 1/speed per second, so at speed 0.5 it is 0.04 +
            // 2 = 2.04 and slow flight tips over quickly. Exactly π/2 or 3π/2 gets no pull.
            if (_Rotation > HalfPI && _Rotation < Convert.ToSingle(Math.PI) + HalfPI)
            {
                _RotSpeed -= (RotAccel * 0.02f + (1 / speed)) * GameTimeExtend.timeElapsedBufferd;
            }
            else if (_Rotation > Convert.ToSingle(Math.PI) + HalfPI || _Rotation < HalfPI)
            {
                _RotSpeed += (RotAccel * 0.02f + (1 / speed)) * GameTimeExtend.timeElapsedBufferd;
            }
            #endregion

            #region Apply speed rotation
            // _RotSpeed is added once per frame without scaling by elapsed time.
            _Rotation += _RotSpeed;
            #endregion

            // The speed vector is rebuilt along the heading; for example, _Rotation 0 with speed
            // 10 gives (10, 0).
            if (_AnimState != PidgyAnim.Death)
            {
                // Update speed vector
                Speed = new Vector2(speed * Convert.ToSingle(Math.Cos(_Rotation)), speed * Convert.ToSingle(Math.Sin(_Rotation)));

                // This reads the displayed Rotation from the previous frame. When it is above 5
                // radians and speed is below 5, speed grows by 10% each frame.
                if (Rotation > 5.0f && Speed.Length() < 5.0f)
                {
                    Speed *= 1.1f; //fixes a bug that can make you stuck
                }
            }

            #region reduce speed
            // Gravity of 15 per second is added, then damping removes 5% per second.
            Speed += _FakeGrav * GameTimeExtend.timeElapsedBufferd;
            Speed *= 1 - 0.05f * GameTimeExtend.timeElapsedBufferd;

            // The magnitude is capped along the same direction: (30, 40) with MaxSpeed 15 becomes
            // (9, 12).
            if (Speed.Length() > MaxSpeed)
            {
                Vector2 speeeed = Speed;
                speeeed.Normalize();
                speeeed *= MaxSpeed;
                Speed = speeeed;
            }

            // The displayed rotation keeps its last value during death.
            if (_AnimState != PidgyAnim.Death)
                // Finally apply rotation ( thus counter rotation of parent is ignored ):
                Rotation = _Rotation;

            Vector2 posi = new Vector2(_StartPos.X, Position.Y + Speed.Y * 0.7f);
            // The body gets the velocity that covers 0.7 * Speed.Y in one 60 Hz step, which is 42
            // * Speed.Y screen units per second, divided by WorldScale to give physics units.
            // Horizontal velocity and spin are forced to zero.
            Vector2 Final = (posi - Position) * 60f;
            Final.X = 0;
            Final = Final / V2DScreen.WorldScale;
            body.SetLinearVelocity(Final);
            body.SetAngularVelocity(0f);

            #endregion

            // penalty for falling off the map
            if (Position.Y > 590)
            {
                // Dropping below Y 590 kills the bird and clamps it to that line.
                Die();
                Position = new Vector2(Position.X, 590f);

            }

            // bugged direction fix
            float a = _Rotation;
            // A heading between 2 and 4 radians counts as backward. After 45 such frames in a row
            // (DirCounter passes 43) the stabilize state takes over. These counters count frames,
            // not seconds.
            if (Direction != eDirection.stabilize && Direction != eDirection.stand)
            {
                if (a > 2.0f && a < 4.0) //Is a bit head down relative to normal
                {
                    if (Direction == eDirection.back) //It is still head down
                    {
                        DirCounter++;
                    }
                    else
                    {
                        Direction = eDirection.back;
                        DirCounter = 0;
                    }
                }
                else
                {
                    Direction = eDirection.none;
                    DirCounter = 0;
                }

                if (DirCounter > 43)
                {
                    Direction = eDirection.stabilize;
                }
            }
            // bugged direction countermechanism
            else if (Direction == eDirection.stabilize)
            {
                // Stabilize turns the bird back by RotCounter each frame, and RotCounter grows
                // 0.0007 per frame up to about 0.1. Below 1.3 radians it shrinks again, and the
                // state ends once it drops under 0.001 or as soon as the heading leaves (0.8,
                // 5.5). RotCounter keeps its value between stabilize runs.
                _Rotation -= RotCounter;
                if (RotCounter < 0.1f)
                    RotCounter += 0.0007f; //slowly increase rotation speed

                if (_Rotation < 1.3f)
                {
                    RotCounter -= 0.0007f; //reduce rotation speed
                    if (RotCounter < 0.001)
                    {
                        Direction = eDirection.none; //stop manipulating rotation
                    }
                }
                if (_Rotation < 0.8 || _Rotation > 5.5)
                {
                    Direction = eDirection.none; //stop manipulating rotation
                }
            }

            // fixing when stuck at groundlevel
            if (Speed.X < 0.32 && Speed.X > 0.31 && Speed.Y < 0.13 && Speed.Y > 0.12)
            {
                // A speed inside the narrow window X 0.31 to 0.32 and Y 0.12 to 0.13 is treated as
                // resting on the ground. The first such frame enters stand, and later frames only
                // count DirCounter.
                if (Direction == eDirection.stand)
                {
                    DirCounter++;
                }
                else
                {
                    Direction = eDirection.stand;
                    DirCounter = 0;
                }
            }

            // Stand lasts only while left steering is held; letting go returns to none on the same
            // frame.
            if (Direction == eDirection.stand)
            {
                //Check if player presses steering input
                if (!AlretraRabbit.Instance.Input.Pad.IsPressed(Buttons.DPadUp) && !AlretraRabbit.Instance.Input.Pad.IsPressed(Buttons.LeftTrigger) && !kbs.IsKeyDown(Keys.Left))
                {
                    Direction = eDirection.none;
                }
                // FallTimer drops 5 per second from 30 and is only ever decreased here, so this
                // bird gets 6 seconds of stand in total.
                FallTimer -= GameTimeExtend.timeElapsedBufferd * 5;
                if (FallTimer < 0)
                {
                    Direction = eDirection.none;
                }
            }

            // The invulnerability timer keeps counting below zero; Collision only tests whether it
            // is at most 0.
            _InvulTimer -= GameTimeExtend.timeElapsedBufferd;
            base.Update(gameTime);
            PerformanceMonitor.CloseBreakpoint("Pidgy.update");
        }

        /// <summary>
        /// Healing above MaxHp is clamped, and reaching 0 or below calls Die, which ignores
        /// repeated calls.
        /// </summary>
        public void ChangeHp(int value)
        {
            Hp += value;
            if (Hp > MaxHp)
            {
                Hp = MaxHp;
            }
            else if (Hp <= 0)
            {
                Die();
            }
        }

        public override void Collision(V2DSprite right, EntityType t)
        {
            if (_AnimState == PidgyAnim.Death)
                return;

            // Obstacles hurt on every contact and neither check nor start invulnerability. Other
            // contacts hurt only after the 1-second invulnerability has run out, and Poop or
            // PickUp contacts never hurt.
            if (t == EntityType.Obstacle)
            {
                AlretraRabbit.Instance.SoundManager.Play("fx_player_hit");
                SetAnim(PidgyAnim.Hit);
                ChangeHp(-1);
            }
            else if (_InvulTimer <= 0 && t != EntityType.Poop && t != EntityType.PickUp)
            {
                _InvulTimer = InvulTime;
                AlretraRabbit.Instance.SoundManager.Play("fx_player_hit");
                AlretraRabbit.Instance.SoundManager.Play("voc_collision");
                
                SetAnim(PidgyAnim.Hit);
                ChangeHp(-1);
            }            
        }

        public void Die()
        {
            if (_AnimState == PidgyAnim.Death)
                return;

            SetAnim(PidgyAnim.Death);
            // With speed and turn rate zeroed, the dead bird moves only under _FakeGrav, because
            // Update stops rebuilding Speed from the heading.
            Speed = Vector2.Zero;
            _Rotation = 3.14f;
            _RotSpeed = 0f;

            AlretraRabbit.Instance.SoundManager.Play("fx_player_death");
        }

        public void Reset()
        {
            // Reset writes _AnimState directly because SetAnim refuses to leave Death.
            // Invulnerability, boost and poop ammo keep their current values.
            Position = _StartPos;
            Speed = new Vector2(5f, 0);
            _Rotation = 0f;
            Rotation = 0f;
            PlaySubAnim((uint)PidgyAnim.Fly);
            _AnimState = PidgyAnim.Fly;
            _DeathTime = 0f;
            Hp = MaxHp;
        }

        public void TryPoop(GameTime gameTime)
        {
            // check delay
            TimeSpan timeSinceLastShot = gameTime.TotalGameTime - _LastPoop;
            // Shots are at least 0.015 seconds of game time apart, and none fire when the bird is
            // dead or at Y -100 or above.
            if (timeSinceLastShot.TotalSeconds < _PoopDelay)
                return;

            if (!IsAlive)
                return;

            if (Position.Y <= -100)
                return;

            SetAnim(PidgyAnim.Poop);
           
            _LastPoop = gameTime.TotalGameTime;
            // The next cache slot is reused. Reset restores the default scale and Power, and then
            // setting Power shrinks the poop to match the current ammo.
            Poop pop = _PoopCache.GetElement(_PoopCache.GetNext());
            pop.Visible = true;
            pop.Reset();
            pop.Position = TransformInLocalSpace(new Vector2(-45f, 75f));
            pop.Speed += (Speed * 100);
            pop.Power = _PoopAmmount;

            Vector2 pad = AlretraRabbit.Instance.Input.Pad.GetRightThumbDir();
            // The default shot goes straight down, and the stick Y is flipped into screen
            // direction. The direction is scaled to 300 and then Speed.X*50 is added, so stick (1,
            // 0) with Speed.X 5 gives (550, 0).
            Vector2 shootVector = new Vector2(0, 1);
            if (pad.Length() > 0)
            {
                shootVector = new Vector2(pad.X, -pad.Y); 
            }

            shootVector.Normalize();
            shootVector *= 300f;
            shootVector = new Vector2(shootVector.X + (Speed.X * 50), shootVector.Y);
            pop.Velocity = shootVector;

            _PoopAmmount -= _PoopUse;
            // The start sound plays once per held trigger; Update clears the flag on release.
            if(!_PoopStartIsOn)
            {
                _PoopStartIsOn = true;
                AlretraRabbit.Instance.SoundManager.Play("fx_player_poop_start");
            }

            // Poops that are not on stage are queued on ProtoScreen instead of being added
            // directly.
            if (!pop.IsOnStage)
            {
                ProtoScreen.Instance.AddQueue.Enqueue(pop);
            }
        }

        public void UpdatePoop(float speed, float height)
        {
            // Flagged poops are hidden, their bodies deactivated and their cache slots freed.
            // Visible poops move left by the scroll distance.
            foreach (Poop p in _PoopCache.ListAll())
            {
                if (p.RequireDeactivate)
                {
                    p.Visible = false;
                    p.RequireDeactivate = false;
                    p.DeactivatePoop();
                    _PoopCache.Free(p.CacheIndex);
                }
                else
                {
                    if(p.Visible)
                        p.Position -= new Vector2(speed, 0); // doing it like this is cheaper
                }
            }
        }
    }
}
