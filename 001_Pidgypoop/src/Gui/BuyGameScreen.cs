/*
 * Shows a purchase prompt while the game runs in trial mode. A counter child steps down for four
 * seconds before A can dismiss the prompt, and X starts a purchase attempt for the pressing pad at
 * any time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DDW.Display;
using DDW.V2D;
using Alretra.Rabbit;
using V2DRuntime.Display;
using Alretra.Pidgypoop.Entitys;

namespace Alretra.Pidgypoop.Gui
{
    public class BuyGameScreen : Sprite
    {
        DisplayObjectContainer Counter;
        float Timer = 0;
        float TimerMax = 4;
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // The timer restarts only when the screen changes from hidden to visible, so
                // setting Visible to true every frame does not restart the countdown.
                if (value && !visible)
                {
                    this.Timer = 0f;
                }
                base.Visible = value;

            }
        }
        public BuyGameScreen(Texture2D tex, V2DInstance inst)
            :base(tex, inst)
        {
            this.DepthGroup = 20;   
        }

        public override void Initialize()
        {
            Counter = (DisplayObjectContainer)this.GetChildByName("counter");
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            this.Visible = Guide.IsTrialMode;
            if (Timer < TimerMax)
            {
                Timer += GameTimeExtend.ToFloat(gameTime);
                if (Timer > TimerMax)
                    Timer = TimerMax;
                if (Counter != null)
                {
                    // The frame is 4 minus the timer rounded to the nearest whole number: 0 s
                    // shows frame 4, 1.4 s shows frame 3 and 4 s shows frame 0.
                    Counter.GotoAndStop((uint)(4 - Convert.ToUInt32(Timer)));
                }
            }
            else
            {
                if (AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.A))
                {
                    this.Visible = false;
                }
            }

            //Kauf
            PlayerIndex index2;
            if (AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.X, out index2))
            {
                MenuScreen.TryBuy(index2);
            }
            base.Update(gameTime);
        }
    }
}
