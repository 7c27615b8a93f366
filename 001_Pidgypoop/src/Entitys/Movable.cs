/*
 * Adds a Speed vector, zero at start, to Entity, plus a helper that returns the frame's elapsed
 * seconds as a float. GameTimeExtend offers the same conversion as an extension and keeps a static
 * buffer of an elapsed time for code without a GameTime.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using DDW;
using DDW.V2D;

namespace Alretra.Pidgypoop.Entitys
{
    public class Movable : Entity
    {
        public Movable(Texture2D Texture, V2DInstance inst)
            : base(Texture, inst)
        {
            this.Speed = Vector2.Zero;
        }

        public Vector2 Speed { get; set; }

        public float GetTime(GameTime gameTime)
        {
            return Convert.ToSingle(gameTime.ElapsedGameTime.TotalSeconds);
        }
    }

    public static class GameTimeExtend
    {
        /// <summary>
        /// Shared by all callers; holds whatever SetAsBuffer last stored, and 0 until it is first
        /// called.
        /// </summary>
        public static float timeElapsedBufferd = 0;

        public static void SetAsBuffer(this GameTime gameTime)
        {
            timeElapsedBufferd = gameTime.ToFloat();
        }

        public static float ToFloat(this GameTime gameTime)
        {
            return Convert.ToSingle(gameTime.ElapsedGameTime.TotalSeconds);
        }
    }
}
