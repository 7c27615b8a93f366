using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Alretra.Rabbit.Graphics
{
    /// <summary>
    ///  Describes the location of an element within a global context
    /// </summary>
    public struct Location2d
    {
        /// <summary>
        /// The color of the element
        /// </summary>
        public Color Color;
        /// <summary>
        /// The pivot of an element
        /// </summary>
        public Vector2 Pivot;
        /// <summary>
        /// The translation of an element
        /// </summary>
        public Vector2 Position;
        /// <summary>
        /// The scale of an element
        /// </summary>
        public Vector2 Scale;
        /// <summary>
        /// The rotation of an element
        /// </summary>
        public float Rotation;

        /// <summary>
        /// Updates a global ELementLocation from the parents global location
        /// </summary>
        /// <param name="ParentWorld">The parents global location</param>
        /// <param name="Local">This elements local location</param>
        public void UpdateAsWorldFromParent(Location2d ParentWorld, Location2d Local)
        {
            this.Scale = ParentWorld.Scale * Local.Scale;
            this.Rotation = ParentWorld.Rotation + Local.Rotation;
            this.Position = Local.Position * ParentWorld.Scale;
            this.Pivot = Local.Pivot * ParentWorld.Scale;
            // The pivot is removed before rotating, so the offset turns about the pivot rather
            // than the parent origin.
            this.Position -= Pivot;
            // Only the parent's rotation is applied to the offset here; the local rotation is
            // carried in Rotation alone.
            if (this.Rotation != 0)
            {
                float sin = Convert.ToSingle(Math.Sin(ParentWorld.Rotation));
                float cos = Convert.ToSingle(Math.Cos(ParentWorld.Rotation));
                // Keeps the old X, because X is overwritten before Y is computed from it.
                float xtmp = this.Position.X;
                this.Position.X = this.Position.X * cos - this.Position.Y * sin;
                this.Position.Y = this.Position.Y * cos + xtmp * sin;
            }
            this.Position += ParentWorld.Position;

            // With equal alphas the local color is taken unchanged.
            if (ParentWorld.Color.A == Local.Color.A)
            {
                this.Color = Local.Color;
                return;
            }
            this.Color.R = Local.Color.R;
            this.Color.G = Local.Color.G;
            this.Color.B = Local.Color.B;
            // The parent's transparency is subtracted from the local alpha, e.g. local 200 with
            // parent 155 gives 200 - 100 = 100; local 50 with parent 100 gives -105, clamped to 0.
            // A fully opaque parent leaves the local alpha as is.
            int transparency = Local.Color.A - (byte.MaxValue - ParentWorld.Color.A);
            if (transparency > byte.MaxValue)
            {
                transparency = byte.MaxValue;
            }
            else if (transparency < 0)
            {
                transparency = 0;
            }
            this.Color.A = Convert.ToByte(transparency);
        }
    }
}
