/*
 * A horizontally paged container that slides between screens ScreenWidth pixels wide. Left and
 * right input change Pos; its setter clamps the value to LeftMost..RightMost and only sets a
 * target page. Update then moves Position.X toward _BaseX - ScreenWidth * target at 4000 px per
 * second and commits _Pos when it arrives. FindElmenet searches the child tree by instance name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DDW.V2D;
using Microsoft.Xna.Framework.Storage;
using DDW.Display;
using Alretra.Rabbit.Input;
using Alretra.Pidgypoop.Entitys;

namespace Alretra.Pidgypoop.Gui
{
    public class SideScrallScreen : DDW.Display.Sprite
    {
        /// <summary>
        /// Page bounds and start page; by default pages 0 and 1 are allowed, starting on 0.
        /// </summary>
        public int LeftMost;
        public int RightMost = 1;
        public int StartPos;

        private int _Pos;
        private int _TargetPos;
        private float _BaseX;

        public int Pos
        {
            set
            {
                // The getter returns the committed page, not the target. During a slide, pressing
                // right twice still targets _Pos + 1, and setting the value equal to _Pos leaves
                // the running target unchanged.
                if (_Pos == value)
                    return;

                if (value > RightMost)
                    value = RightMost;
                else if (value < LeftMost)
                    value = LeftMost;

                _TargetPos = value;
                return;
            }
            get
            {
                return _Pos;
            }
        }

        public float ScreenWidth = 1280;

        public SideScrallScreen(Texture2D texture, V2DInstance inst)
            : base(texture, inst)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            _Pos = StartPos;
            _TargetPos = _Pos;
            // _BaseX is the X of page 0. With a nonzero StartPos, the first Update slides from
            // here to that page.
            _BaseX = this.Position.X;
        }

        #region Update
        public override void Update(GameTime gameTime)
        {
            if (
                    Rabbit.AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.LeftThumbstickRight)
                ||  Rabbit.AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.DPadRight)
                ||  Rabbit.AlretraRabbit.Instance.Input.Key.IsHit(Keys.Right)
            ) { this.Pos += 1; }


            if (
                    Rabbit.AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.LeftThumbstickLeft)
                ||  Rabbit.AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.DPadLeft)
                ||  Rabbit.AlretraRabbit.Instance.Input.Key.IsHit(Keys.Left)
            ) { this.Pos -= 1;  }

            // With base 0 and target 2, the goal is 0 - 1280 * 2 = -2560.
            float nextMovePos = this._BaseX + this.ScreenWidth * (-this._TargetPos);

            // not directly in position?
            if (nextMovePos != this.Position.X)
            {
                // At 1/60 s per frame a step is about 66.7 px, so one 1280 px page takes about 20
                // frames.
                float addX = gameTime.ToFloat() * 4000;
                float temp = this.Position.X;

                // Moving Left 
                if (this.Position.X > nextMovePos)
                {
                    temp -= addX;

                    // An overshoot snaps to the exact goal and commits _Pos, so the inequality
                    // above stops movement from then on.
                    if (temp < nextMovePos)
                    {
                        this._Pos = this._TargetPos;
                        this.Position = new Vector2(nextMovePos, this.Position.Y);
                    }
                    else
                    {
                        this.Position = new Vector2(temp, this.Position.Y);
                    }
                }
                // Moving Right
                else
                {
                    temp += addX;

                    if (temp > nextMovePos)
                    {
                        this._Pos = this._TargetPos;
                        this.Position = new Vector2(nextMovePos, this.Position.Y);
                    }
                    else
                    {
                        this.Position = new Vector2(temp, this.Position.Y);
                    }
                }
            }

            base.Update(gameTime);
        }
        #endregion

        /// <summary>
        /// Depth-first: returns the first match in child order, checking each child before its
        /// descendants, or null if none matches. A child whose type is exactly
        /// DisplayObjectContainer is not searched, because IsSubclassOf excludes the type itself.
        /// </summary>
        public DisplayObject FindElmenet(DisplayObjectContainer element, string Name)
        {
            DisplayObject result;
            foreach (DisplayObject displayObj in element)
            {
                if (displayObj.InstanceName == Name)
                {
                    result = displayObj;
                    return result;
                }

                if (displayObj.GetType().IsSubclassOf(typeof(DisplayObjectContainer)))
                {
                    result = FindElmenet((DisplayObjectContainer)displayObj, Name);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }

    }
}
