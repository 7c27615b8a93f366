using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alretra.Rabbit.Utility
{
    #region Viewport
    public static partial class Extension
    {
        /// <summary>
        /// Converts a <see cref="Viewport"/> into a <see cref="Rectangle"/>.
        /// </summary>
        public static Rectangle ToRectangle(this Viewport vp)
        {
            // The viewport's X and Y are kept, so the rectangle is in back-buffer coordinates.
            return new Rectangle(vp.X, vp.Y, vp.Width, vp.Height);
        }

        /// <summary>
        /// Returns the center of the viewport
        /// </summary>
        public static Vector2 GetCenter(this Viewport viewPort)
        {
            // The centre is relative to the viewport's own corner, because X and Y are not added.
            // Integer division runs before the conversion, so a width of 801 gives 400, not 400.5.
            return new Vector2(viewPort.Width / 2, viewPort.Height / 2);
        }
    }
    #endregion

    #region Vector2
    public static partial class Extension
    {
        /// <summary>
        /// Converts Vector2 to Point - note all values are cast to int
        /// </summary>
        public static Point ToPoint(this Vector2 v)
        {
            // The cast truncates toward zero: 2.9 becomes 2 and -1.7 becomes -1.
            return new Point((int)v.X, (int)v.Y);
        }

        /// <summary>
        /// Converts Vector2 to Vector3
        /// </summary>
        public static Vector3 ToVector3(this Vector2 v)
        {
            return new Vector3(v.X, v.Y, 0);
        }
    }
    #endregion

    #region Texture2D
    public static partial class Extension
    {
        #region Texture2D
        /// <summary>
        /// Gets the frame within a single texture that represents the entire texture
        /// </summary>
        /// <returns>Prepared Rectangle</returns>
        public static Rectangle GetSourceRectangle(this Texture2D entity)
        {
            // Starts at 0,0 and covers the whole texture, for use as a SpriteBatch source
            // rectangle.
            return new Rectangle(0, 0, entity.Width, entity.Height);
        }

        /// <summary>
        /// GetSize
        /// </summary>
        /// <returns></returns>
        public static Vector2 GetSize(this Texture2D texture)
        {
            return new Vector2(texture.Width, texture.Height);
        }
        #endregion
    }
    #endregion

    #region Rectangle
    public static partial class Extension
    {
        public static Point GetSizeAsPoint(this Rectangle r)
        {
            return new Point(r.Width, r.Height);
        }

        /// <summary>
        /// Returns bottom right point of rectangle
        /// </summary>
        public static Point BottomRightAsPoint(this Rectangle r)
        {
            // Right and Bottom are one past the last pixel: X 0 with Width 10 gives 10.
            return new Point(r.Right, r.Bottom);
        }

        /// <summary>
        /// Tests to determines if the X,Y point is within the Rectangle's bounds
        /// Please note, there is intentionally no bounds checking on the
        /// X and Y values; The values are allowed to be any integer in it's
        /// range.
        /// </summary>
        /// <param name="x">The X value</param>
        /// <param name="y">The Y value</param>
        /// <returns>True if the dest contains the X, Y. False if it does not</returns>
        public static bool Contains(this Rectangle r, float x, float y)
        {
            // Both edges count as inside. XNA's Rectangle.Contains excludes Right and Bottom, but
            // here X 0 with Width 10 contains x = 10.
            return ((x >= r.X) && (x <= (r.X + r.Width)) &&
                   (y >= r.Y) && (y <= (r.Y + r.Height)));
        }

        /// <summary>
        /// Tests to determines if the X,Y point is within the Rectangle's bounds
        /// Please note, there is intentionally no bounds checking on the
        /// pos values; The values are allowed to be any integer in it's range.
        /// </summary>
        /// <param name="pos">The position to test</param>
        /// <returns>True if the dest contains the pos. False if it does not</returns>
        public static bool Contains(this Rectangle r, Vector2 pos)
        {
            // Edges are inclusive, the same as the float overload.
            return ((pos.X >= r.X) && (pos.X <= (r.X + r.Width)) &&
                   (pos.Y >= r.Y) && (pos.Y <= (r.Y + r.Height)));
        }
    }
    #endregion

    #region Quaternion
    public static partial class Extension
    {
        /// <summary>
        /// Rotate this to "value" amount around the yaw axis using the right hand rule and pre multiplication against the existing value.
        /// </summary>
        /// <param name="q">The orientation</param>
        /// <param name="value">The amount in Radians</param>
        /// <returns>A new quaternion representing the rotation</returns>
        public static Quaternion Yaw(this Quaternion q, float value)
        {
            // Yaw is the rotation about the Y axis in CreateFromYawPitchRoll. The product is not
            // normalized, so repeated calls let float error drift the length away from 1.
            return q * Quaternion.CreateFromYawPitchRoll(value, 0, 0);
        }

        /// <summary>
        /// Rotate this to "value" amount around the yaw axis using the right hand rule and pre multiplication against the existing value.
        /// </summary>
        /// <param name="q">The orientation</param>
        /// <param name="value">The amount in Radians</param>
        /// <param name="result">A new quaternion representing the rotation</param>
        public static void Yaw(this Quaternion q, float value, out Quaternion result)
        {
            result = q * Quaternion.CreateFromYawPitchRoll(value, 0, 0);
        }

        /// <summary>
        /// Rotate this to "value" amount around the yaw axis using the right hand rule and pre multiplication against the existing value.
        /// If normalized, only "pure" rotations will be used. Otherwise axis will be scaled.
        /// </summary>
        /// <param name="q">The orientation</param>
        /// <param name="value">The amount in Radians</param>
        /// <param name="normalize">Trues eliminates scaling of axis</param>
        /// <returns>A new quaternion representing the rotation</returns>
        public static Quaternion Yaw(this Quaternion q, float value, bool normalize)
        {
            Quaternion result = q * Quaternion.CreateFromYawPitchRoll(value, 0, 0);
            if (normalize)
            {
                // Normalizing restores length 1. A zero-length quaternion gives NaN components.
                result.Normalize();
            }
            return result;
        }

        /// <summary>
        /// Rotate this to "value" amount around the yaw axis using the right hand rule and pre multiplication against the existing value.
        /// </summary>
        /// <param name="q">The orientation</param>
        /// <param name="value">The amount in Radians</param>
        /// <param name="normalize">Trues eliminates scaling of axis</param>
        /// <param name="result">A new quaternion representing the rotation</param>
        public static void Yaw(this Quaternion q, float value, bool normalize, out Quaternion result)
        {
            result = q * Quaternion.CreateFromYawPitchRoll(value, 0, 0);
            if (normalize)
            {
                result.Normalize();
            }
        }

        /// <summary>
        /// Rotates this to "value" amount around the pitch axis using the right hand rule and pre multiplication against the existing value.
        /// </summary>
        /// <param name="q">The orientation</param>
        /// <param name="value">The amount in Radians</param>
        /// <returns>A new quaternion representing the rotation</returns>
        public static Quaternion Pitch(this Quaternion q, float value)
        {
            // Pitch is the rotation about the X axis in CreateFromYawPitchRoll.
            return q * Quaternion.CreateFromYawPitchRoll(0, value, 0);
        }

        /// <summary>
        /// Rotates this to "value" amount around the pitch axis using the right hand rule and pre multiplication against the existing value.
        /// </summary>
        /// <param name="q">The orientation</param>
        /// <param name="value">The amount in Radians</param>
        /// <param name="result">A new quaternion representing the rotation</param>
        public static void Pitch(this Quaternion q, float value, out Quaternion result)
        {
            result = q * Quaternion.CreateFromYawPitchRoll(0, value, 0);
        }

        /// <summary>
        /// If normalized, rotates this to "value" amount around the pitch axis using the right hand rule and pre multiplication against the existing value.
        /// Otherwise axis will be scaled.
        /// </summary>
        /// <param name="q">The orientation</param>
        /// <param name="value">The amount in Radians</param>
        /// <param name="normalize">Trues eliminates scaling of axis</param>
        /// <returns>A new quaternion representing the rotation</returns>
        public static Quaternion Pitch(this Quaternion q, float value, bool normalize)
        {
            Quaternion result = q * Quaternion.CreateFromYawPitchRoll(0, value, 0);
            if (normalize)
            {
                result.Normalize();
            }
            return result;
        }

        /// <summary>
        /// If normalized, rotates this to "value" amount around the pitch axis using the right hand rule and pre multiplication against the existing value.
        /// Otherwise axis will be scaled.
        /// </summary>
        /// <param name="q">The orientation</param>
        /// <param name="value">The amount in Radians</param>
        /// <param name="normalize">Trues eliminates scaling of axis</param>
        /// <param name="result">A new quaternion representing the rotation</param>
        public static void Pitch(this Quaternion q, float value, bool normalize, out Quaternion result)
        {
            result = q * Quaternion.CreateFromYawPitchRoll(0, value, 0);
            if (normalize)
            {
                result.Normalize();
            }
        }

        /// <summary>
        /// Rotates this to "value" amount around the roll axis using the right hand rule and pre multiplication against the existing value.
        /// </summary>
        /// <param name="q">The orientation</param>
        /// <param name="value">The amount in Radians</param>
        /// <returns>A new quaternion representing the rotation</returns>
        public static Quaternion Roll(this Quaternion q, float value)
        {
            // Roll is the rotation about the Z axis in CreateFromYawPitchRoll.
            return q * Quaternion.CreateFromYawPitchRoll(0, 0, value);
        }

        /// <summary>
        /// Rotates this to "value" amount around the roll axis using the right hand rule and pre multiplication against the existing value.
        /// </summary>
        /// <param name="q">The orientation</param>
        /// <param name="value">The amount in Radians</param>
        /// <param name="result">A new quaternion representing the rotation</param>
        public static void Roll(this Quaternion q, float value, out Quaternion result)
        {
            result = q * Quaternion.CreateFromYawPitchRoll(0, 0, value);
        }

        /// <summary>
        /// If normalized, rotates this to "value" amount around the roll axis using the right hand rule and pre multiplication against the existing value.
        /// Otherwise axis will be scaled.
        /// </summary>
        /// <param name="q">The orientation</param>
        /// <param name="value">The amount in Radians</param>
        /// <param name="normalize">Trues eliminates scaling of axis</param>
        /// <returns>A new quaternion representing the rotation</returns>
        public static Quaternion Roll(this Quaternion q, float value, bool normalize)
        {
            Quaternion result = q * Quaternion.CreateFromYawPitchRoll(0, 0, value);
            if (normalize)
            {
                result.Normalize();
            }
            return result;
        }

        /// <summary>
        /// If normalized, rotates this to "value" amount around the roll axis using the right hand rule and pre multiplication against the existing value.
        /// Otherwise axis will be scaled.
        /// </summary>
        /// <param name="q">The orientation</param>
        /// <param name="value">The amount in Radians</param>
        /// <param name="normalize">Trues eliminates scaling of axis</param>
        /// <param name="result">A new quaternion representing the rotation</param>
        public static void Roll(this Quaternion q, float value, bool normalize, out Quaternion result)
        {
            result = q * Quaternion.CreateFromYawPitchRoll(0, 0, value);
            if (normalize)
            {
                result.Normalize();
            } 
        }
    }
    #endregion

    public static partial class Extension
    {
        public static Rectangle FromLTRB(this Rectangle src, float left, float top, float right, float bottom)
        {
            // src is ignored; only the arguments matter. Each coordinate is truncated before
            // subtracting: left 1.9 and right 5.2 give X 1 and width 4. If right is less than
            // left, the width is negative.
            return new Rectangle((int)left, (int)top, (int)right - (int)left, (int)bottom - (int)top);
        }

        /// <summary>
        /// Returns bottom right point of rectangle
        /// </summary>
        public static Vector2 BottomRightAsVector2(this Rectangle r)
        {
            // Right and Bottom are X+Width and Y+Height, one past the last pixel.
            return new Vector2(r.Right, r.Bottom);
        }

        /// <summary>
        /// Converts Rectangle to Size - note all values are cast to float
        /// </summary>
        /// <returns></returns>
        public static Vector2 GetSizeAsVector2(this Rectangle r)
        {
            return new Vector2((float)r.Width, (float)r.Height);
        }

        public static Rectangle CenterRectangle(this Rectangle r, int x, int y)
        {
            // x and y become the centre. With odd sizes the extra pixel falls to the right or
            // bottom: width 5 at x 10 gives X 8, covering 8 to 12.
            return new Rectangle(x - r.Width / 2, y - r.Height / 2, r.Width, r.Height);
        }
    }

    //Services
    public static partial class Extension
    {
        /// <summary>
        /// Returns the game service to this type
        /// </summary>
        public static T GetService<T>(this GameComponent component)
        {
            // A missing service comes back as null for a reference type T. For a value type T,
            // unboxing null throws, and a registered object that is not a T throws
            // InvalidCastException.
            return (T)component.Game.Services.GetService(typeof(T));
        }

        /// <summary>
        /// Returns the game service to this type
        /// </summary>
        public static T GetService<T>(this GameServiceContainer service)
        {
            // Same null and cast rules as the component overload.
            return (T)service.GetService(typeof(T));
        }
    }

    //Mouse
    public static partial class Extension
    {
        /// <summary>
        /// Returns the position of the mouse state as a vector
        /// </summary>
        /// <param name="mouse"></param>
        /// <returns></returns>
        public static Vector2 GetPosition(this Microsoft.Xna.Framework.Input.MouseState mouse)
        {
            return new Vector2(mouse.X, mouse.Y);
        }
    }

}
