/*
 * Times named code sections and draws the results as an overlay of bars. Static Open/Close pairs
 * store start ticks, then replace them with elapsed ticks; the Incr pair adds each elapsed span to
 * a running total. Draw renders one bar and label per entry, scaled against the sum of all
 * entries, then zeroes the incremental totals.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Alretra.Rabbit.Utility
{
    public class PerformanceMonitor
    {
        #region Fields
        private SpriteBatch spriteBatch;
        private Texture2D pixel;
        GraphicsDevice device;
        SpriteFont font;
        #endregion

        #region Members
        /// <summary>
        /// Holds a start tick between open and close and an elapsed tick count afterwards; Draw
        /// reads every value as a duration.
        /// </summary>
        private static Dictionary<string, long> breakpoints = new Dictionary<string, long>();

        /// <summary>
        /// Holds only start ticks; CloseBreakpointIncr writes the total into breakpoints under the
        /// same id.
        /// </summary>
        private static Dictionary<string, long> breakpointsIncr = new Dictionary<string, long>();

        #endregion

        #region (De-) Constructors
        public PerformanceMonitor(GraphicsDevice device,SpriteFont font)
        {
            this.font = font;
            this.device = device;
            spriteBatch = new SpriteBatch(device);
            // A 1×1 white texture, tinted and stretched for background, bars and lines.
            pixel = new Texture2D(device, 1, 1);
            pixel.SetData<Color>(new Color[] { Color.White });
        }

        #endregion

        #region Methods
        public static void OpenBreakpoint(string id)
        {
            if (breakpoints.ContainsKey(id))
            {
                breakpoints[id] = DateTime.Now.Ticks;
            }
            else
            {
                breakpoints.Add(id, DateTime.Now.Ticks);
            }
        }

        public static void CloseBreakpoint(string id)
        {
            // Ids that were never opened are ignored.
            if (breakpoints.ContainsKey(id))
            {
                breakpoints[id] = DateTime.Now.Ticks - breakpoints[id];
            }
        }

        public static void OpenBreakpointIncr(string id)
        {
            if (breakpointsIncr.ContainsKey(id))
            {
                breakpointsIncr[id] = DateTime.Now.Ticks;
            }
            else
            {
                breakpointsIncr.Add(id, DateTime.Now.Ticks);
            }
        }

        public static void CloseBreakpointIncr(string id)
        {
            if (breakpointsIncr.ContainsKey(id))
            {
                // Each pair adds to the total: spans of 2 ms and 3 ms on one id show as 5 ms until
                // ClearTimers resets it.
                long time = DateTime.Now.Ticks - breakpointsIncr[id];
                if (breakpoints.ContainsKey(id))
                {
                    breakpoints[id] += time;
                }
                else
                {
                    breakpoints.Add(id, time);
                }
            }
        }

        /// <summary>
        /// Only ids timed with the Incr methods are zeroed; plain breakpoints keep their last
        /// value.
        /// </summary>
        public void ClearTimers()
        {
            foreach (string key in breakpointsIncr.Keys)
            {
                breakpoints[key] = 0L;
            }
        }



        public void Draw()
        {
            
            spriteBatch.Begin();
            spriteBatch.Draw(pixel, new Rectangle(0, 0, 400, 400), new Color(125, 125, 125, 125));
            long ticksSum = 0;
            foreach (long time in breakpoints.Values)
            {
                ticksSum += time;
            }
            // Bars share 200 pixels: entries of 30,000 and 10,000 ticks give 150 and 50 pixels.
            // Rows split 390 pixels evenly.
            float ticksPerPixel = 200.0f / ticksSum;
            float divPerEntry = 390.0f / breakpoints.Count;
            int count = 0;
            foreach (KeyValuePair<string, long> kvp in breakpoints)
            {
                spriteBatch.Draw(pixel, new Rectangle(0, (int)(count * divPerEntry + 8.0f), (int)(kvp.Value * ticksPerPixel), 4), Color.Red);
                DrawLine(new Vector2(0.0f,count * divPerEntry + 10.0f),new Vector2(250.0f,count * divPerEntry + 10.0f), Color.Green);
                spriteBatch.DrawString(font, kvp.Key + " / " + TimeSpan.FromTicks(kvp.Value).TotalMilliseconds, new Vector2(100.0f, count*divPerEntry +10.0f), Color.Black);
                count++;
            }
            spriteBatch.End();
            ClearTimers();
        }

        /// <summary>
        /// Stretches the pixel along x to the distance, then rotates it to the angle between the
        /// points.
        /// </summary>
        private void DrawLine(Vector2 pos1, Vector2 pos2, Color color)
        {
            float distance = Vector2.Distance(pos1, pos2);
            float angle = (float)Math.Atan2(pos2.Y - pos1.Y, pos2.X - pos1.X);

            spriteBatch.Draw(pixel, pos1, null,
                color, angle, Vector2.Zero,
                new Vector2(distance, 1), SpriteEffects.None, 1.0f);
        }
        #endregion
    }
}
