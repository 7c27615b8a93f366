/*
 * A pooled projectile that moves by its own Velocity under strong gravity, grows during flight,
 * and splashes when it falls below GroundPos or touches another entity. After a splash frame has
 * shown for 0.1 seconds, it resets itself, sets RequireDeactivate and parks far away, so that
 * Pidgy.UpdatePoop can hide it and free its cache slot. Initialize gives it a small circular Box2D
 * bullet body.
 */
using System;
using DDW.V2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alretra.Rabbit;
using Box2D.XNA;
using DDW.Display;

namespace Alretra.Pidgypoop.Entitys
{
    public class Poop : Movable
    {
        public static V2DInstanceDef BasePoop;
        public static float GroundPos {get; set;}

        /// <summary>
        /// Each poop has its own Random, used only to pick one of the three splash frames.
        /// </summary>
        System.Random r = new System.Random(); 
        /// <summary>
        /// Counts splashes across all poops; nothing here resets it.
        /// </summary>
        public static int Splashes = 0;

        public static Vector2 Gravity = new Vector2(0f, 1000f);

        private float _DestroyMaxTime = 0.1f;
        private float _DestroyTime = 0f;
        private float _Power = 1f;

        public Vector2 Velocity { get; set; }
        public float Damage { get; set; }
        public int CacheIndex { get; set; }

        /// <summary>
        /// The fat of the pooop
        /// </summary>
        public float Power
        {
            get
            {
                return _Power;
            }
            set
            {
                // Scale shrinks by the fraction the power dropped. After Reset (Scale 0.4, power
                // 1), Power = 0.6 gives an offset of 0.4, so Scale becomes 0.4 - 0.16 = 0.24 and
                // Damage becomes 3. Only Scale.X is compared with the 0.05 floor.
                float offset = _Power - value;
                
                Scale -= Scale*offset;

                if (Scale.X < 0.05f)
                {
                    Scale = Vector2.One * 0.05f;
                }
                _Power = value;

                Damage = 5f * value;
            }
        }

        public bool RequireDeactivate = false;
        
        public Poop(Texture2D Texture, V2DInstance inst)
            : base(Texture, inst)
        {
            groupIndex = -1;
        }

        public void Reset()
        {
            Scale = Vector2.One * 0.4f;
            Damage = 5f;
            _Power = 1f;
            PlaySubAnim(0);
            
            _DestroyTime = 0f;
            RequireDeactivate = false;

            if (body != null)
            {
                body.SetActive(true);
            }
            Activate(); // activate wont force a rebuild of world
        }

        public void DeactivatePoop()
        {
            if (body != null)
            {
                body.SetActive(false);
            }
            Visible = false;
        }

        public void Splash()
        {
            // Next(3)+1 picks frame 1, 2 or 3. Any nonzero frame then drives the park countdown in
            // Update.
            int rnd1 = r.Next(3) + 1;
            GotoAndStop((uint)rnd1);
            Rotation = 0F;
            Velocity = Vector2.Zero * 0.4f;

            Splashes += 1;
        }

        public override void Initialize()
        {
            base.Initialize();

            BodyDef bodyDef = new BodyDef();
            Vector2 pos = WorldPosition;
            // The body position converts the screen position to physics units by dividing by
            // WorldScale.
            bodyDef.position = new Vector2(pos.X / V2DScreen.WorldScale, pos.Y / V2DScreen.WorldScale);
            bodyDef.angle = WorldRotation;
            bodyDef.fixedRotation = fixedRotation;
            bodyDef.angularDamping = angularDamping;
            bodyDef.linearDamping = linearDamping;
            bodyDef.bullet = true;
            bodyDef.type = BodyType.Dynamic;

            if (attributeProperties != null)
            {
                attributeProperties.ApplyAttribtues(bodyDef);
            }

            body = ProtoScreen.Instance.CreateBody(bodyDef);
            body.SetUserData(this);

            // The shape is a circle of radius 1 centred on the body.
            V2DShape shape = new V2DShape();
            shape.IsCircle = true;
            shape.CenterX = 0f;
            shape.CenterY = 0f;
            shape.Radius = 1f;

            AddPoly(body, shape);

            if (attributeProperties != null)
            {
                // Attribute mass and centre of mass override the computed values only when they
                // are nonzero.
                if (attributeProperties.mass != 0)
                {
                    MassData massData;
                    body.GetMassData(out massData);
                    massData.mass = attributeProperties.mass;
                    body.SetMassData(ref massData);
                }
                if (attributeProperties.centerOfMassX != 0 || attributeProperties.centerOfMassY != 0)
                {
                    MassData massData;
                    body.GetMassData(out massData);
                    massData.center = new Vector2(attributeProperties.centerOfMassX, attributeProperties.centerOfMassY);
                    body.SetMassData(ref massData);
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Parked, inactive poops skip all movement, so they do not splash again while waiting
            // for UpdatePoop.
            if (!isActive)
                return;

            if (Position.Y > GroundPos)
            {
                Splash();
            }

            // CurChildFrame nonzero means a splash frame is showing: motion stops, and after 0.1
            // seconds the poop is parked.
            if (CurChildFrame != 0)
            {
                _DestroyTime += GameTimeExtend.timeElapsedBufferd;
                Velocity = Vector2.Zero;

                if (_DestroyTime > _DestroyMaxTime)
                {
                    // Reset must run first because it clears RequireDeactivate and activates the
                    // body again; the flag and Deactivate are then applied after it.
                    Reset();
                    RequireDeactivate = true;
                    Deactivate();
                    Position = new Vector2(-1000f, 1000f);
                }
            }
            else
            {
                // In flight, velocity gains 1000 per second downward.
                Velocity += Gravity * GameTimeExtend.timeElapsedBufferd;                
            }

            Position += Velocity * GameTimeExtend.timeElapsedBufferd;

            // The poop grows 0.3 per second up to 0.7, so one starting at 0.24 reaches the cap
            // after about 1.5 seconds.
            Vector2 Fattness = Scale + Vector2.One * 0.3f * GameTimeExtend.timeElapsedBufferd;
            if(Fattness.X > 0.7f)
                Fattness = Vector2.One*0.7f;
            
            Scale = Fattness;

                base.Update(gameTime);
        }
        
        public override void ApplyPhysic()
        {
            base.ApplyPhysic();
        }

        public override void Collision(V2DSprite right, EntityType t)
        {
            // Other poops and pickups pass through, and anything else splashes it.
            if (t == EntityType.Poop || t == EntityType.PickUp)
                return;

            Splash();

        }

    }
}
