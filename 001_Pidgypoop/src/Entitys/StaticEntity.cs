/*
 * Scrolling background layers configured by their instance names: the second underscore field
 * gives a depth and the third a scene name. ApplySpeed moves each layer left by speed divided by
 * its depth for parallax, tiles it with a right-hand copy of its first child, and wraps its X by
 * one width. Layers of depth 2 or 3 belong to a scene. The static ActiveScene and SceneTransActive
 * decide whether such a layer switches at once or slides in or out over transTimeMaxTime seconds,
 * and Update advances that transition timer.
 */
using System;
using DDW.V2D;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using DDW.Display;

namespace Alretra.Pidgypoop.Entitys
{
    public class StaticEntity : Entity
    {
        /// <summary>
        /// Horizontal width of one tile, set on the first ApplySpeed through LateFixRight; 0 means
        /// tiling has not run yet.
        /// </summary>
        public Vector2 _StartLocation;
        private bool FixRight;
        private float WidthBuffer;
        public string Name;
        public float StaticDepth { get; set; }
        private bool isShowing;
        private bool isHiding;
        private float transTime;
        private float transTimeMaxTime = 3f;

        /// <summary>
        /// Shared by every StaticEntity; changing it affects all scene layers on their next
        /// ApplySpeed.
        /// </summary>
        private static string activeScene = "town";

        public static string ActiveScene
        {
            get { return activeScene; }
            set { activeScene = value; }
        }

        public static bool SceneTransActive = false;

        public StaticEntity(Texture2D Texture, V2DInstance inst)
            : base(Texture, inst)
        {
            // A name such as a_1_town gives depth 5 - 1 = 4 and name "town". A name with fewer
            // than three fields throws IndexOutOfRangeException, and a non-numeric second field
            // throws FormatException.
            string[] items = inst.InstanceName.Split('_');
            StaticDepth = 5 - float.Parse(items[1]);
            Name = items[2];

            // Depths 2 and 3 are scene layers. They draw at Depth 7 and 5 and start visible only
            // if they belong to the active scene.
            if (StaticDepth == 2)
            {
                this.Depth = 7f;
                this.visible = Name == ActiveScene;
            }

            if (StaticDepth == 3)
            {
                this.Depth = 5f;
                this.visible = Name == ActiveScene;
            }
            this.FixRight = true;

        }

        /// <summary>
        /// Copies the first child one width to the right so that scrolling shows no gap. ApplySpeed
        /// calls it while WidthBuffer is 0.
        /// </summary>
        public void LateFixRight()
        {
            if (this.FixRight)
            {
                this.WidthBuffer = this.Width;
                DisplayObject child1 = this.children[0];
                DisplayObject child2 = new Sprite(child1.Texture, this.CreateInstanceDefinition
                    (child1.DefinitionName, "right copy"));
                child2.Position += new Vector2(WidthBuffer, 0);
                this.AddChild(child2);
            }
        }

        /// <summary>
        /// Leaves StaticDepth at 0 unless ParseDepth is set. Unlike the other constructor it does
        /// not invert the depth or set FixRight, so LateFixRight adds no copy.
        /// </summary>
        public StaticEntity(Texture2D Texture, V2DInstance inst, bool ParseDepth)
            : base(Texture, inst)
        {
            string[] items = inst.InstanceName.Split('_');
            if (ParseDepth)
                StaticDepth = float.Parse(items[1]);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The timer runs only during a transition. After 3 s a hide ends invisible, and both
            // flags are cleared.
            if (isShowing || isHiding)
            {
                transTime += gameTime.ToFloat();
            }
            if (transTime > transTimeMaxTime)
            {
                transTime = 0;
                if (isHiding)
                {
                    this.visible = false;
                }
                isShowing = false;
                isHiding = false;
            }
        }

        public override void ApplySpeed(float speed, float height)
        {
            float groundHeight;

            bool visibleTemp;
            if (StaticDepth == 2 || StaticDepth == 3)
            {
                visibleTemp = ActiveScene == this.Name;
                // During a transition, a layer entering its scene turns visible and starts
                // showing. A layer leaving it stays visible until Update finishes the hide.
                if (SceneTransActive)
                {
                    if (visibleTemp && this.visible == false)
                    {
                        this.visible = true;
                        this.isShowing = true;
                    }
                    else if ((!visibleTemp) && this.visible == true)
                    {
                        this.isHiding = true;
                    }
                }
                else
                {
                    this.visible = visibleTemp;
                }
            }
            
            if (!this.visible) return;

            // Depth 0 or less would divide by zero or invert the scroll below. Depth 5 or more
            // comes from a name field of 0 or less. In both cases the layer does not move.
            if (StaticDepth <= 0) return;
            if (StaticDepth >= 5) return;

            groundHeight = (height / 720) * 60;

            if (isShowing)
            {
                // Showing slides up from 350 px below the ground line, and hiding slides down.
                // Halfway, at 1.5 s, both are 175 px below.
                groundHeight += 350 - (350*(transTime/transTimeMaxTime));
            }
            else if (isHiding)
            {
                groundHeight += (350*(transTime/transTimeMaxTime));
            }

            // Parallax: a layer of depth 4 moves a quarter of speed per call, and depth 1 moves
            // the full speed.
            this.Position = new Vector2(this.Position.X - (speed / StaticDepth), groundHeight);

            if (WidthBuffer == 0) LateFixRight();

            // These two checks keep the left edge between -WidthBuffer and 0. Once the right
            // copy's end passes x 0, the layer jumps right by one width; once the left edge goes
            // above 0, it jumps left.
            if (this.WidthBuffer + (this.Position.X - this.Origin.X) < 0)
            {
                this.Position += new Vector2(this.WidthBuffer, 0);
            }

            if ((this.Position.X - this.Origin.X) > 0)
            {
                this.Position -= new Vector2(this.WidthBuffer, 0);
            }
        }
    }
}
