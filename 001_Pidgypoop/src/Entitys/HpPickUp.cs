/*
 * A pickup that, once used, raises the pidgy's hp by 5 and plays the health pickup sound after the
 * base marks it used.
 */
using DDW.V2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alretra.Rabbit;

namespace Alretra.Pidgypoop.Entitys
{
    public class HpPickUp: PickUp
    {
        public HpPickUp(Texture2D texture, V2DInstance inst)
            : base(texture, inst)
        { }

        public override void Use(Pidgy pidgy)
        {
            base.Use(pidgy);
            pidgy.ChangeHp(5);
            AlretraRabbit.Instance.SoundManager.Play("fx_pickup_health");
        }
    }
}
