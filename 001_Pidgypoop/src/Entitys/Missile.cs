/*
 * A homing rocket. It launches up and to the left, then on each physics step turns its velocity
 * toward a point 150 units right of the static Target, at a limited rate. It explodes on a
 * collision, after 3 seconds, or once it passes X = -1000. It then shows its explosion frame for
 * 0.5 s before the base Explode runs. Target and Def are static and must be set before missiles
 * are created and moved.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DDW.Display;
using DDW.V2D;
using Alretra.Rabbit;

namespace Alretra.Pidgypoop.Entitys
{
    public class Missile : Bullet
    {
        #region static
        /// <summary>
        /// The turn-rate limit in radians per second. At 60 frames per second this is about 0.017
        /// rad per frame.
        /// </summary>
        static float MaxRotPerSec = 1f;
        static float MaxTimeAlive = 3f;
        static float MaxTimeExplode = 0.5f;
        public static DisplayObject Target = null;
        public static V2DInstanceDef Def;
        #endregion

        float TimeAlive = 0f;
        bool exploding = false;

        #region physics

        /// <summary>
        /// The wanted heading minus the current velocity heading is wrapped into [-π, π] so the
        /// rocket turns the short way, then clamped to this frame's limit. The result is applied as
        /// a velocity of fixed speed 30. For example, heading 0, wanted 0.5 rad and a 0.016 s frame
        /// give a new heading of 0.016 rad.
        /// </summary>
        public override void MoveBullet(GameTime gameTime)
        {
            Vector2 tt = Target.Position + new Vector2(150, 0) - this.Position;
            float maxRot = MaxRotPerSec * gameTime.ToFloat();
            float wantRot = (float)Math.Atan2(tt.Y, tt.X);
            Vector2 lin = body.GetLinearVelocity();
            float haveRot = (float)Math.Atan2(lin.Y, lin.X);
            float deltaRot = WrapAngle(wantRot - haveRot);
            deltaRot = MathHelper.Clamp(deltaRot, -maxRot, maxRot);
            deltaRot = haveRot + deltaRot;
            tt.Y = (float)Math.Sin(deltaRot);
            tt.X = (float)Math.Cos(deltaRot);
            tt.Normalize();
            tt *= 30f;
            body.SetLinearVelocity(tt);
        }


        #endregion
        public Missile(Texture2D texture, V2DInstance inst)
            : base(texture, inst)
        {
            this.TimeAlive = 0f;
            this.exploding = false;
        }

        public override void Initialize()
        {
            base.Initialize();
            // The direction is normalized before scaling, so the launch speed is exactly 20.
            Vector2 lin = new Vector2(-1f, -1f);
            lin.Normalize();
            body.SetLinearVelocity(lin * 20f);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // One timer counts flight time and, after Explode resets it, explosion time.
            TimeAlive += gameTime.ToFloat();
            if (exploding)
            {
                if (TimeAlive > MaxTimeExplode)
                {
                    base.Explode();
                }
            }
            else
            {
                if (TimeAlive > MaxTimeAlive)
                {
                    AlretraRabbit.Instance.SoundManager.Play("fx_projectile_rocket_explode");
                    Explode();
                }

                // Flying far off to the left explodes without the explosion sound.
                if (Position.X < -1000f)
                {
                    Explode();
                }
            }
        }


        /// <summary>
        /// Only the first call shows frame 1 and restarts the timer, so repeated triggers cannot
        /// extend the explosion.
        /// </summary>
        public override void Explode()
        {
            if (exploding)
                return;
            PlayAll();
            GotoAndStop(1);
            exploding = true;
            TimeAlive = 0f;
        }

        /// <summary>
        /// Shifts the angle by whole turns into [-π, π]. For example, 4 rad becomes 4 - 2π, about
        /// -2.28 rad.
        /// </summary>
        private static float WrapAngle(float radians)
        {
            //pi = 3,141593f
            while (radians < -MathHelper.Pi)
            {
                radians += MathHelper.TwoPi;
            }
            while (radians > MathHelper.Pi)
            {
                radians -= MathHelper.TwoPi;
            }
            return radians;
        }

        /// <summary>
        /// Any collision, whatever the entity type, starts the explosion.
        /// </summary>
        public override void Collision(V2DSprite right, EntityType t)
        {
            Explode();
            AlretraRabbit.Instance.SoundManager.Play("fx_projectile_rocket_explode");
        }
    }
}
