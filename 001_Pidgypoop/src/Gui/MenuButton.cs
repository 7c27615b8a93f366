/*
 * A selectable menu entry linked to its neighbours through the Up, Down, Left and Right fields. It
 * uses frames 0 to 3 for normal, selected, activating and disabled. While selected, each Update
 * reads arrow keys, the left stick or the D-pad to move the selection along the links, and Enter,
 * Space or A to start the activation animation. OnMenuAktivate is raised only when that
 * animation's playhead wraps, carrying the index of the player who pressed. A new selection takes
 * effect after a short delay rather than at once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DDW.Display;
using DDW.V2D;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using V2DRuntime.Display;
using Alretra.Rabbit;
using Alretra.Rabbit.Gameplay;
using Alretra.Pidgypoop.Entitys;

namespace Alretra.Pidgypoop.Gui
{
    public class MenuButton : DDW.Display.Sprite
    {
        /// <summary>
        /// Seconds a newly selected button waits before it accepts input.
        /// </summary>
        private float _SelectDilay = 0.1f;
        /// <summary>
        /// Index of the player who last pressed activate; it is passed on when the event is raised.
        /// </summary>
        private PlayerIndex _usedBy;

        public bool ButtonDisabled { set; get; }

        public MenuButton(Microsoft.Xna.Framework.Graphics.Texture2D texture, DDW.V2D.V2DInstance inst)
            : base(texture, inst)
        {
            this.ButtonDisabled = false;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Hooks PlayheadWrap on every child container so the end of the activation animation
            // can be detected. DestroyElement removes the same handlers.
            foreach (DisplayObject obj in this.children)
            {
                if (obj.GetType().IsSubclassOf(typeof(DDW.Display.DisplayObjectContainer)))
                {
                    DDW.Display.DisplayObjectContainer anim = (DDW.Display.DisplayObjectContainer)obj;
                    anim.PlayheadWrap += new AnimationEvent(anim_PlayheadWrap);
                }
            }
            StopAll();
            // A button that is selected, or still waiting on its selection delay, at Initialize
            // shows frame 1 instead of staying stopped.
            if (IsSelected || _ActiveSelectDilay != 0)
            {
                PlayAll();
                GotoAndPlay(1);
                Stop();
            }
        }

        public override void DestroyElement(DisplayObject obj)
        {
            foreach (DisplayObject obj2 in this.children)
            {
                if (obj2.GetType().IsSubclassOf(typeof(DDW.Display.DisplayObjectContainer)))
                {
                    DDW.Display.DisplayObjectContainer anim = (DDW.Display.DisplayObjectContainer)obj2;
                    anim.PlayheadWrap -= new AnimationEvent(anim_PlayheadWrap);
                }
            }
            base.DestroyElement(obj);
        }

        void anim_PlayheadWrap(DisplayObjectContainer sender)
        {
            // Only a wrap while on frame 2, the activation animation, raises the event. The button
            // then returns to its selected frame 1.
            if (CurChildFrame == 2)
            {
                Splash_PlayheadWrap(sender);
            }
        }
        void Splash_PlayheadWrap(DDW.Display.DisplayObjectContainer sender)
        {
            if (OnMenuAktivate != null)
            {
                OnMenuAktivate(this, _usedBy);
            }
            GotoAndPlay(1);
            Stop();
        }

        public void MenuSelect()
        {
            AlretraRabbit.Instance.SoundManager.Play("fx_menue_button_switch");
            IsSelected = true;
        }
        public void MenuDeselect()
        {
            IsSelected = false;
        }
        /// <summary>
        /// Activation only starts the frame 2 animation; listeners are notified later, when it
        /// wraps.
        /// </summary>
        public void MenuAktivate()
        {
            AlretraRabbit.Instance.SoundManager.Play("fx_menu_button_press");
            GotoAndPlay(2);
            Stop();
        }


        private float _ActiveSelectDilay;
        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            // Selecting does not set _isSelected at once. It arms the _SelectDilay countdown,
            // which Update later turns into the flag, so a button selected by a neighbour during
            // this frame's input does not act on the same key press. Deselecting clears the flag
            // immediately. Both paths then jump to frame 1 or 0.
            set
            {
                if (_isSelected == value)
                    return;

                if(value)
                {
                    _ActiveSelectDilay = _SelectDilay;
                }
                else
                {
                    _isSelected = value;
                }
                
                if(value)
                {
                    this.PlayAll();
                    this.GotoAndPlay(1);
                    this.Stop();
                }
                else
                {
                    this.PlayAll();
                    this.GotoAndPlay(0);
                    this.Stop();
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Disabled buttons stay on frame 3; they neither count down their delay nor read
            // input.
            if (ButtonDisabled)
            {
                GotoAndStop(3);
            }
            else
            {
                // Counts the delay down. When it drops below zero, the button becomes selected and
                // the delay is cleared.
                if (_ActiveSelectDilay > 0)
                    _ActiveSelectDilay -= GameTimeExtend.ToFloat(gameTime);
                if (_ActiveSelectDilay < 0)
                {
                    _isSelected = true;
                    _ActiveSelectDilay = 0;
                }

                if (IsSelected)
                {
                    HandleInput();
                }
            }
            base.Update(gameTime);
        }

        enum Direction
        {
            Up,
            Down,
            Left,
            Right,

        }

        /// <summary>
        /// Follows the links in one direction, skipping disabled buttons. A null link ends the
        /// search without any change. Arriving back at this button means no other enabled button
        /// lies on that path.
        /// </summary>
        private void ChangeButton(Direction dir)
        {
            MenuButton btn = this;
            do
            {
                switch (dir)
                {
                    case Direction.Up:
                        btn = btn.Up;
                        break;
                    case Direction.Down:
                        btn = btn.Down;
                        break;
                    case Direction.Left:
                        btn = btn.Left;
                        break;
                    case Direction.Right:
                        btn = btn.Right;
                        break;
                }
                if (btn == null)
                    return;
            } while (btn.ButtonDisabled);

            //dont switch because the selcted button is alone
            if (btn == this)
                return;

            // The target button is selected before this one is deselected, and its selection only
            // takes hold after its delay.
            btn.MenuSelect();
            IsSelected = false;
        }

        public void HandleInput()
        {
            PlayerIndex pl = PlayerIndex.One;

            // Directions are checked in the order up, down, left, right, and only where a link
            // exists. The first hit moves the selection and ends input handling for this frame.
            if (Up != null)
            {
                if (AlretraRabbit.Instance.Input.Key.IsHit(Keys.Up) ||
                    AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.LeftThumbstickUp) ||
                    AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.DPadUp))
                {
                    ChangeButton(Direction.Up);
                    return;
                }
            }
            if (Down != null)
            {
                if (AlretraRabbit.Instance.Input.Key.IsHit(Keys.Down) ||
                    AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.LeftThumbstickDown) ||
                    AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.DPadDown))
                {
                    ChangeButton(Direction.Down);
                    return;
                }
            }
            if(Left != null)
            {
                if (AlretraRabbit.Instance.Input.Key.IsHit(Keys.Left) ||
                    AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.LeftThumbstickLeft) ||
                    AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.DPadLeft))
                {
                    ChangeButton(Direction.Left);
                    return;
                }
            }
            if (Right != null)
            {
                if (AlretraRabbit.Instance.Input.Key.IsHit(Keys.Right) ||
                    AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.LeftThumbstickRight) ||
                    AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.DPadRight))
                {
                    ChangeButton(Direction.Right);
                    return;
                }
            }
            
            if (AlretraRabbit.Instance.Input.Key.IsHit(Keys.Enter, out pl) ||
                AlretraRabbit.Instance.Input.Key.IsHit(Keys.Space, out pl) ||
                AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.A, out pl))
            {
                // When a player is already active, only that player's press activates the button.
                // With no active player, any pressing player is accepted and recorded.
                _usedBy = pl;
                GamePadPlayer activePlayer = AlretraRabbit.Instance.PlayerManager.ActivePlayer;
                //if somebody has to choos the player !

                if (activePlayer == null || activePlayer.Index == _usedBy)
                {
                    MenuAktivate();
                }
            }
        }


        /// <summary>
        /// Neighbour links, set by the owning screen; null means no movement in that direction.
        /// </summary>
        public MenuButton Up;
        public MenuButton Down;
        public MenuButton Left;
        public MenuButton Right;

        public event MenuButtonDelegate OnMenuAktivate;
    }
}
