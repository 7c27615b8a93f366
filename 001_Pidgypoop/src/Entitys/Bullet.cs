/*
 * Fired projectiles that fly up and to the left under Box2D, bend downward over time, and are
 * removed when they pass the left edge or hit something. Every constructed Bullet joins a static
 * list. The static Reset and ApplyBulledSpeed walk that list to remove all bullets or to scroll
 * them left with the level, and Explode takes a single bullet out of it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using DDW.V2D;
using Box2D.XNA;
using DDW.Display;
using Alretra.Rabbit.Utility;

namespace Alretra.Pidgypoop.Entitys
{
    public class Bullet : Movable
    {
        public Vector2 StartPos { get; set; }

        /// <summary>
        /// Holds every constructed bullet until Explode or Reset removes it.
        /// </summary>
        private static List<Bullet> _Bullers = new List<Bullet>(20);
        
        public static V2DInstanceDef Def;
        
        public Bullet(Texture2D texture, V2DInstance inst)
            : base(texture, inst)
        {
            _Bullers.Add(this);
        }

        public override void Initialize()
        {
            base.Initialize();
            body.SetBullet(true);
            Position = StartPos;
         
            // (-1, -2) normalized is about (-0.447, -0.894). Times 20, the launch velocity is near
            // (-8.9, -17.9), which is up and to the left because screen Y grows downward.
            Vector2 dir = new Vector2(-1f, -2f);
            dir.Normalize();
            body.SetLinearVelocity(dir * 20f);

            IsSensor = true;
        }

        public override void Draw(SpriteBatch batch)
        {
            Vector2 speed = body.GetLinearVelocity();
            // The heading comes from the velocity. Falling straight down, (0, v) gives atan2(0, v)
            // = 0, so Rotation is -π.
            LocalState.Rotation = -(float)(Math.Atan2(speed.X, speed.Y) + System.Math.PI);
            
            isWoldValid = false;
            isCulledValid = false;
            base.Draw(batch);            
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            MoveBullet(gameTime);

            if (Position.X < -1000f)
            {
                Explode();
            }
        }

        public virtual void MoveBullet(GameTime gameTime)
        {
            Vector2 speed = body.GetLinearVelocity();
            // Adds 5 units per second of downward speed every second, a gravity applied on top of
            // the physics body.
            speed += new Vector2(0, 5f) * GameTimeExtend.timeElapsedBufferd;
            body.SetLinearVelocity(speed);
        }

        public virtual void Explode()
        {
            _Bullers.Remove(this);
            DestroyAfterUpdate();
        }

        public static void Reset()
        {
            foreach (var buller in _Bullers)
            {
                if (buller.IsOnStage)
                {
                    buller.DestroyAfterUpdate();
                }
            }
            _Bullers.Clear();
        }

        public static void ApplyBulledSpeed(float speed, float height)
        {
            PerformanceMonitor.OpenBreakpoint("Bullet.ApplySpeed");
            // Bullets that were taken off stage are added back under ProtoScreen before being
            // shifted left by the scroll distance.
            foreach (var item in _Bullers)
            {
                if (!item.IsOnStage)
                {
                    ProtoScreen.Instance.AddChild(item);
                }
                item.PhysPos -= new Vector2(speed, 0);//bad hardcoded
            }
            PerformanceMonitor.CloseBreakpoint("Bullet.ApplySpeed");
        }

        public override void Collision(V2DSprite right, EntityType t)
        {
            Explode();
        }
    }
}
