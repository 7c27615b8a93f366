/*
 * Represents a stationary, scrolling target that poop can damage. Its stats come from the shared
 * Spawns table, keyed by its instance name. Hits subtract HP and add score, which is shown on an
 * attached popup. A kill plays the splash animation and sounds, awards bonus score and updates
 * achievement counts. Spawns and ScorePoopUp are static, so they must be assigned before a target
 * is constructed or initialized. The combo counter is shared by all targets: each kill raises it,
 * and any target removed while still alive resets it to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DDW.Display;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DDW.V2D;
using Alretra.Pidgypoop.Gui;
using Alretra.Rabbit;
using System.IO;
using Alretra.Rabbit.Gameplay;

namespace Alretra.Pidgypoop.Entitys
{
    public class Target : StaticEntity
    {
        /// <summary>
        /// Seconds the target stays on child frame 4 before it switches to sub-animation 3 and
        /// disables its physics body.
        /// </summary>
        float MaxSplashTime = 0.2f;
        /// <summary>
        /// Shared by every Target. Killed increments it, and DestroyElement resets it when a target
        /// that was never killed is removed.
        /// </summary>
        private static int comboCounter = 0;
        public static int ComboCounter
        {
            get
            {
                return comboCounter;
            }

            set
            {
                comboCounter = value;
            }
        }

        float _SplashTime = 0;
        public float ScorePerHp { set; get; }
        public float Hp { set; get; }
        public float MaxHp { set; get; }
        public float BonusScore { set; get; }
        public float ShootTime { set; get; }

        public bool Landmark { get; set; }
        public bool Human { get; set; }
        public bool Death { get; set; }

        public string Name { get; set; }

        Gui.ScorePopup _Score;

        public static V2DInstanceDef ScorePoopUp;

        public static Dictionary<string, SpawnLoader.Spawn> Spawns;

        public Target(Texture2D Texture, V2DInstance inst)
            : base(Texture, inst, false)
        {
            Death = false;

            // The lookup key is the first one or two underscore-separated parts of the instance
            // name. For example, "street_punk_3" gives "street_punk", and a name without
            // underscores is used whole.
            string[] words = inst.InstanceName.Split('_');
            if (words.Length == 1)
                Name = words[0];
            if (words.Length > 1)
                Name = words[0] + "_" + words[1];

            // A name missing from the table keeps MaxHp at zero, so Hp also starts at zero and
            // Collision ignores every poop hit on this target.
            if (Spawns.Keys.Contains(Name))
            {
                string spawnKey = Name;
                MaxHp = Spawns[spawnKey].MaxHP;
                ScorePerHp = Spawns[spawnKey].ScorePerHp;
                Landmark = Spawns[spawnKey].Landmark;
                Human = Spawns[spawnKey].Human;
                Name = Spawns[spawnKey].ObjectName;
                BonusScore = Spawns[spawnKey].BonusScore;
                ShootTime = Spawns[spawnKey].ShootTime;
            }

            // The second name part picks the achievement category, compared case-insensitively. An
            // unknown kind leaves the id at Count, which means no achievement.
            string kind = words.Length > 1 ? words[1] : "";
            switch (kind.ToLower())
            {
                case "punk":
                    _AchievmentId = AchievementEnum.Punks;
                    break;
                case "woman":
                    _AchievmentId = AchievementEnum.Womans;
                    break;
                case "businessguy":
                    _AchievmentId = AchievementEnum.Buisnes;
                    break;
                case "officer":
                    _AchievmentId = AchievementEnum.Officer;
                    break;
                case "soldier":
                    _AchievmentId = AchievementEnum.Solder;
                    break;
                case "tank":
                    _AchievmentId = AchievementEnum.Tank;
                    break;
                case "ape":
                case "richcar":
                case "policecar":
                case "armytruck":
                    _AchievmentId = AchievementEnum.Cars;
                    break;
                case "hangglider":
                    _AchievmentId = AchievementEnum.Kite;
                    break;
                default:
                    break;
            }
            // For landmarks, the id from the switch is replaced by whatever Achievement.Lookup
            // returns for the same kind.
            if (Landmark)
            {
                _AchievmentId = Achievement.Lookup(kind);
            }
            if (_AchievmentId != AchievementEnum.Count)
            {
                _HasAchiement = true;
            }

            Hp = MaxHp;
            isStatic = true;
        }

        /// <summary>
        /// Count serves as the "none" value. The field initializer runs before the constructor
        /// body, so the switch can overwrite it.
        /// </summary>
        private AchievementEnum _AchievmentId = AchievementEnum.Count;
        private bool _HasAchiement;

        public override void Initialize()
        {
            base.Initialize();

            // The popup is created from the static ScorePoopUp definition and placed centred
            // horizontally, 100 units below the target's bottom edge. It stays hidden until a hit
            // displays it and is added to the same parent as the target.
            this._Score = ScorePoopUp.Create<Gui.ScorePopup>();

            this._Score.Position = new Vector2(this.Position.X + this.Width * 0.5f, this.Position.Y + this.Height + 100f);
            this._Score.Visible = false;
            this.parent.AddChild(_Score);
        
            //animation reset
            this.PlayAll();
            this.Stop();
        }

        public override void Update(GameTime gameTime)
        {
            // Child frame 4 is the splash state. Elapsed time accumulates only while it shows;
            // once it exceeds MaxSplashTime, the target switches to sub-animation 3 and its body
            // is deactivated.
            if (this.CurChildFrame == 4)
            {
                _SplashTime += GameTimeExtend.timeElapsedBufferd;
                if (_SplashTime > MaxSplashTime)
                {
                    PlaySubAnim(3);
                    body.SetActive(false);
                }
            }
            // Targets that have scrolled past x = -1000 are removed, and DestroyAfterUpdate takes
            // the score popup with them.
            if (Position.X < -1000)
            {
                DestroyAfterUpdate();
            }
            base.Update(gameTime);
        }

        public override void ApplySpeed(float speed, float height)
        {
            // Y is derived from the height value: 720 gives 60 + 590 = 650, and 0 gives 590. The
            // popup receives the same scroll so it stays with the target.
            float newY = 60 * (height / 720) + 590;
            Position = new Vector2(Position.X - speed, newY);
            this._Score.ApplySpeed(speed, height);
        }

        public override void Collision(V2DSprite right, EntityType t)
        { 
            if (t == EntityType.Poop)
            {
                Poop p = (Poop)right;
                // A target already at zero HP or below takes no further hits and gives no score.
                if (Hp <= 0)
                {
                    return;
                }

                float destroyedHp = p.Damage;
                // Caps the scored damage at the remaining HP. For example, Damage 30 against Hp 20
                // scores only 20 HP worth of points, although Hp itself is still reduced by the
                // full 30 below.
                if (destroyedHp > Hp)
                {
                    destroyedHp += Hp - destroyedHp;
                }
                //hit poop
                float hitScore = destroyedHp * ScorePerHp;
                // The popup shows the score multiplied by the current multiplier, while AddScore
                // receives the unmultiplied value.
                _Score.Score += hitScore * ProtoScreen.Instance.Multi;
                _Score.Display();
                ProtoScreen.Instance.AddScore(hitScore, p.Position);

                Hp -= p.Damage;
                if (Hp <= 0)
                {
                    Killed();
                }
                else
                {
                    this.PlayAll();
                    // Surviving targets show sub-animation 2 below half HP and 1 otherwise. For
                    // example, 40 of 100 HP gives 0.4, which picks 2.
                    float prozHpLeft = Hp / MaxHp;
                    if (prozHpLeft < 0.5)
                    {
                        PlaySubAnim(2);
                    }
                    else
                    {
                        PlaySubAnim(1);
                    }
                    this.Stop();
                }
            }

        }

        public override void DestroyAfterUpdate()
        {
            if (this._Score != null)
            {
                _Score.DestroyAfterUpdate();
            }
            base.DestroyAfterUpdate();
        }

        public override void DestroyElement(DisplayObject obj)
        {
            // Removing a target that was never killed breaks the combo. Killed targets already
            // have Death set and leave the counter alone.
            if (Death == false)
            {
                Death = true;
                ComboCounter = 0;
            }
            base.DestroyElement(obj);
        }

        void Killed()
        {
            // Death guards against scoring the same kill twice.
            if (Death)
                return;
            Death = true;
            PlaySubAnim(4);
            _Score.Score += BonusScore * ProtoScreen.Instance.Multi;
            _Score.Display();
            ProtoScreen.Instance.AddScore(BonusScore, Vector2.Zero);

            // Landmark takes priority over Human when choosing the hit sound.
            if (Landmark)
                AlretraRabbit.Instance.SoundManager.Play("fx_hit_landmark");
            else
                if (Human)
                    AlretraRabbit.Instance.SoundManager.Play("fx_hit_human");
                else
                    AlretraRabbit.Instance.SoundManager.Play("fx_hit_static");

            AlretraRabbit.Instance.SoundManager.Play("voc_splash");


            //Achievement-Stuff
            Achievement StorageAchievement = (Achievement)AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage["achievement"];
            StorageAchievement.Add(AchievementEnum.Kills, 1);
            if (_HasAchiement)
            {
                StorageAchievement.Add(_AchievmentId, 1);
            }
            ComboCounter++;
        }
    }
}
