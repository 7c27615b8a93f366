/*
 * A collectible sensor entity. Initialize shrinks it to half scale and pins it at y 400.
 * ApplySpeed scrolls it left with the world and puts it on a ground line derived from height. The
 * first Pidgy collision calls Use, and once used, Update grows the scale each tick until it passes
 * 0.7, then destroys it.
 */
using DDW.V2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alretra.Pidgypoop.Entitys
{
    public class PickUp : StaticEntity
    {
        /// <summary>
        /// Set by Use and never cleared, so a pickup is consumed at most once.
        /// </summary>
        bool used;
        public PickUp(Texture2D texture, V2DInstance inst)
            : base(texture, inst, false)
        {
            
        }

        public override void Initialize()
        {
            this.PlayAll();
            this.IsSensor = true;
            base.Initialize();

            this.Scale = Vector2.One * 0.5f;
            this.PlayAll();

            this.Position = new Vector2(this.Position.X, 400);
            Vector2 HelpPos = this.PhysPos;
        }

        public override void Draw(SpriteBatch batch)
        {
            this.Position = new Vector2(this.Position.X, 400);
            base.Draw(batch);
        }

        public override void Update(GameTime gameTime)
        {
            if (used)
            {
                // Uses the buffered elapsed time, not gameTime. From 0.5 at 1.5 per second, the
                // scale passes 0.7 after about 0.2 / 1.5 = 0.13 s.
                this.Scale += Vector2.One * 1.5f * GameTimeExtend.timeElapsedBufferd;
                if (this.Scale.X > 0.7f)
                {
                    this.DestroyAfterUpdate();
                }
            }

            base.Update(gameTime);
           
        }

        public override void ApplySpeed(float speed, float height)
        {
            float groundHeight;

            // Maps height 0..720 onto 0..60 below a base of 590. For example, height 360 gives 30
            // + 590 = 620.
            groundHeight = (height / 720) * 60;
            groundHeight = groundHeight + 590;
           
            this.Position = new Vector2(this.Position.X - speed, groundHeight);
            
            // Once scrolled past x -1000, the pickup is destroyed instead of being kept.
            if (this.Position.X < -1000)
            {
                this.DestroyAfterUpdate();
            }
        }


        public override void Collision(V2DSprite right, EntityType t)
        {
            // Guards against repeated collisions on later ticks while the grow-out runs.
            if (used) return;
            if (t == EntityType.Pidgy)
            {
                Pidgy TmpPidgy = (Pidgy)right;
                Use(TmpPidgy);
            }
        }

        public virtual void Use(Pidgy pidgy)
        {
            used = true;
        }
    }
}
