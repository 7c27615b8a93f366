/*
 * Randomly mirrors and turns an element. A looping animator that, each time Animate runs, may flip
 * the element's local scale on either axis and may add a quarter turn to its rotation, each with
 * an even chance.
 */
using System;
using Microsoft.Xna.Framework;

namespace Alretra.Rabbit.Animation
{
    public class RandomFlip : ElementAnimator
    {
        private static readonly float fPI = Convert.ToSingle(Math.PI);
        private Random _Rand = new Random();
        

        public RandomFlip() : base(.1f)
        {
            IsLooped = true;
            Play();
        }

        public override void Animate(GameTime time)
        {
            base.Animate(time);
            Change();
        }

        
        public void Change()
        {
            if (_Rand.Next(2) == 1)
            {
                Element.LocalScale = new Vector2(Element.LocalScale.X * -1, Element.LocalScale.Y);
            }
            if (_Rand.Next(2) == 1)
            {
                Element.LocalScale = new Vector2(Element.LocalScale.X, Element.LocalScale.Y * -1);
            }

            if (_Rand.Next(2) == 1)
            {
                Element.LocalRotation += RandomFlip.fPI / 2;
                // Keeps rotation within a half-turn range: from 3π/4 a quarter turn gives 5π/4,
                // which exceeds π and drops back to π/4.
                if (Element.LocalRotation > RandomFlip.fPI)
                {
                    Element.LocalRotation -= RandomFlip.fPI;
                }
            }

        }
    }
}
