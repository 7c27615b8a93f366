/*
 * Base sprite for game entities that ties a V2D display instance to an optional physics body.
 * PhysPos converts between the body's world units and screen pixels. PlaySubAnim and CurrentChild
 * pick and expose the child frame being shown, and Update starts child frame 0 on the first tick.
 * ApplySpeed and Collision are empty hooks that subclasses override to scroll with the world and
 * to react when they touch another sprite.
 */
using DDW;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using DDW.V2D;
using DDW.Display;

namespace Alretra.Pidgypoop.Entitys
{
    public class Entity : V2DSprite
    {
        /// <summary>
        /// Stays true until the first Update, so sub-animation 0 is started exactly once.
        /// </summary>
        protected bool firstTick = true;

        public Entity(Texture2D Texture, V2DInstance inst)
            : base(Texture, inst)
        {

        }

        /// <summary>
        /// The body works in world units: a body at (2,1) reads as (2,1) times WorldScale, and the
        /// setter divides back. Without a body this throws, so check IsPhys first.
        /// </summary>
        public Vector2 PhysPos
        {
            get { return body.Position * V2DScreen.WorldScale; }
            set { body.Position = value / V2DScreen.WorldScale; }
        }

        public virtual void PlaySubAnim(uint anim)
        {
            // Returning early when already on that frame keeps repeated per-tick calls from
            // restarting the animation.
            if (anim == this.CurChildFrame) return;
            this.PlayAll();
            this.GotoAndPlay(anim);
            this.Stop();
        }

        public virtual void ApplySpeed(float speed, float height)
        {
        }

        public DisplayObjectContainer CurrentChild
        {
            get
            {
                if (this.children == null) return null;
                // The frame number is used directly as the child index; the cast throws if that
                // child is not a container.
                return (DisplayObjectContainer)
                    this.children[(int)this.CurChildFrame];
            }
        }

        public bool IsPhys
        {
            get
            {
                return this.body != null;
            }
        }

        public Vector2 TransformInLocalSpace(Vector2 inPos)
        {
            // Scale, then rotate about Z, then translate, which maps a point from the entity's
            // local space into its parent's space.
            Matrix m = Matrix.CreateScale(this.Scale.X, this.Scale.Y, 0) * Matrix.CreateRotationZ(this.Rotation) * Matrix.CreateTranslation(this.Position.X, this.Position.Y, 0);
            return Vector2.Transform(inPos, m);
        }
        #region Overrides
        public override void Update(GameTime gameTime)
        {
            if (this.firstTick == true)
            {
                this.firstTick = false;
                PlaySubAnim(0);
            }

            base.Update(gameTime);
        }
        #endregion
        #region collision
        public virtual void Collision(V2DSprite right, EntityType t)
        {
        }

        #endregion
    }
}
