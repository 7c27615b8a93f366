/*
 * A stationary enemy that fires on a fixed timer. Update adds buffered elapsed time, and each time
 * the total passes FireTime it calls Fire. Fire spawns a homing Missile or a straight Bullet
 * depending on the instance Name and plays the matching sound. The animation plays from each shot
 * until the ShootTime window.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DDW.Display;
using DDW.V2D;
using Alretra.Rabbit;

namespace Alretra.Pidgypoop.Entitys
{
    public class Enemy : Target
    {
        /// <summary>
        /// Seconds since the last shot. The constructor seeds it per type, so with the default
        /// FireTime of 2 the first shot comes after 0.2 s for soldiers, 1.0 s for tanks and 0.9 s
        /// for the others.
        /// </summary>
        float _FireTimeCounter;
        public float FireTime { get; set; }

        public Enemy(Texture2D texture, V2DInstance inst)
            : base(texture, inst)
        {
            Human = true;
            FireTime = 2f;
            if (Name == "enemy_soldier")
            {
                _FireTimeCounter = 1.8f;
            }
            else if (Name == "enemy_tank")
            {
                _FireTimeCounter = 1.0f;
            }
            else
            {
                _FireTimeCounter = 1.1f;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Animation starts stopped, so nothing moves until the first shot calls PlayAll.
            StopAll();
        }

        public override void Update(GameTime gameTime)
        {
            if(!Death)
            {
                _FireTimeCounter += GameTimeExtend.timeElapsedBufferd;
                if (_FireTimeCounter > FireTime)
                {
                    // Subtracting instead of zeroing keeps the overshoot, so the average interval
                    // stays at FireTime.
                    _FireTimeCounter -= FireTime;
                    Fire();
                    PlayAll();
                    GotoAndStop(0);
                }
                // ShootTime comes from the base class. The animation is stopped again on any frame
                // whose counter falls inside this 0.1 s window.
                if (_FireTimeCounter > ShootTime && _FireTimeCounter < ShootTime + 0.1f)
                {
                    StopAll();
                }
            }
            base.Update(gameTime);
        }


        public void Fire()
        {
            // No projectile is spawned while the player pigeon is dead.
            if (!ProtoScreen.Instance.Pidgy.IsAlive)
                return;

            Bullet missile;
            if (Name == "enemy_soldier")
            {
                missile = Missile.Def.Create<Missile>();
                AlretraRabbit.Instance.SoundManager.Play("fx_enemy_2_shoot");
                // Spawn offsets are relative to the enemy's position and differ per sprite. The
                // tank's bullet is also scaled 2.3 times.
                missile.StartPos = Position + new Vector2(-40f, -110f);

            }
            else
            {
                missile = Bullet.Def.Create<Bullet>();
                AlretraRabbit.Instance.SoundManager.Play("fx_enemy_1_shoot");
                if (Name == "enemy_tank")
                {
                    missile.StartPos = Position + new Vector2(33f, -260f);
                    missile.Scale = new Vector2(2.3f, 2.3f);
                }
                else
                {
                    missile.StartPos = Position + new Vector2(-10f, -90f);
                }
            }
        }
    }
}
