/*
 * Static obstacles that scroll left with the level, stay pinned to a ground line, and destroy
 * themselves once far past the left edge.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DDW.V2D;
using DDW.Display;

namespace Alretra.Pidgypoop.Entitys
{
    public class Obstacle : StaticEntity
    {
        public Obstacle(Texture2D Texture, V2DInstance inst)
            : base(Texture, inst, false)
        {
            isStatic = true;
        }

        public override void ApplySpeed(float speed, float height)
        {
            // The ground line scales with height: 720 gives 60 + 590 = 650, and 0 gives 590.
            float groundOffset = 60f * (height / 720f) + 590f;
            Position = new Vector2(Position.X - speed, groundOffset);

            if (Position.X < -1000)
            {
                DestroyAfterUpdate();
            }
        }
    }
} //end namespace
