/*
 * Floating popups that rise, fade in and out over their lifetime, and scroll with the level. A
 * score popup formats its number at draw time, and an achievement panel mirrors the active
 * player's progress each frame. Popup.Display restarts a popup from the position captured at
 * Initialize, and ApplySpeed shifts both that start and the current position.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DDW.V2D;
using DDW.Display;
using Alretra.Pidgypoop.Entitys;
using V2DRuntime.Components;
using Alretra.Rabbit;

namespace Alretra.Pidgypoop.Gui
{
    /// <summary>
    /// A animated popup
    /// </summary>
    public class Popup : StaticEntity
    {
        /// <summary>
        /// How long this popup is allive in seconds
        /// </summary>
        public float MaxTimeAllive = 1f;
        /// <summary>
        /// Seconds since creation or the last Display; drives both destruction and alpha.
        /// </summary>
        private float TimeAliave = 0f;
        protected bool AutoDestroy = false;

        #region Start stuff
        private Vector2 _StartPos = Vector2.Zero;
        #endregion

        #region Ctor
        public Popup(Texture2D Texture, V2DInstance inst)
            : base(Texture, inst, false)
        {

        }
        #endregion

        #region Special Funcs

        public override void Initialize()
        {
            // The start position is taken before base.Initialize, and Display returns the popup
            // here.
            _StartPos = this.Position;
            base.Initialize();
        }

        /// <summary>
        /// Update this Popup
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            TimeAliave += GameTimeExtend.timeElapsedBufferd;
            // Only AutoDestroy popups are destroyed; other popups keep updating after their
            // lifetime.
            if (AutoDestroy && TimeAliave > MaxTimeAllive)
            {
                DestroyAfterUpdate();
            }

            // Alpha ramps in during the first 20% of the life and out after 60%. With
            // MaxTimeAllive 1, 0.1 s gives 0.5 and 0.8 s gives 0.5. In between, alpha stays at its
            // last value, which is 1 after Display.
            float val = TimeAliave / MaxTimeAllive;
            // Drifts up 15 units per second.
            Position += new Vector2(0f, -15f) * GameTimeExtend.timeElapsedBufferd;
            
            if (val < 0.2f)
            {
                Alpha = val * 5f;
            }
            else if (val > 0.6f)
            {
                Alpha = (1f - val) * 2.5f;
            }
        }
        
        /// <summary>
        /// Displays this popup
        /// </summary>
        public void Display()
        {
            TimeAliave = 0f;
            Alpha = 1f;
            Position = _StartPos;
            Visible = true;
            Activate();
        }
        public override void ApplySpeed(float speed, float height)
        {
            // Shifting _StartPos as well means a later Display reappears at the scrolled location.
            _StartPos = new Vector2(_StartPos.X - speed, _StartPos.Y);
            Position = new Vector2(Position.X - speed, Position.Y);
        }
        #endregion
    }

    public class ScorePopup : Popup
    {
        private TextBox _TxtScore;
        /// <summary>
        /// Set by Score so that Draw rewrites the text only after a change.
        /// </summary>
        private bool _ScoreChanged = false;
        private float _Score;
        public float Score
        {
            get { return _Score; }
            set
            {
                _Score = value;
                _ScoreChanged = true;
            }
        }
        public ScorePopup(Texture2D Texture, V2DInstance inst)
            : base(Texture, inst)
        {
            AutoDestroy = true;
        }


        public override void Draw(SpriteBatch batch)
        {
            if (_ScoreChanged)
            {

                // The "0" format rounds to a whole number, so 12.6 shows as "13".
                _TxtScore.Text = _Score.ToString("0");
                _ScoreChanged = false;
            }
            base.Draw(batch);
        }

        public override void Initialize()
        {
            // Requires a child TextBox named txt_score_pop. The placeholder text stays until Score
            // is first set and drawn.
            _TxtScore = (TextBox)GetChildByName("txt_score_pop");
            _TxtScore.Text = "find me";
            base.Initialize();
        }
    }

    public class AchivmentGui : Sprite
    {
        private TextBox _Text;
        private AchievementEnum _Id;
        private string _AchievementName;
        private int _Progress = 0;
        public int Progress
        {
            get { return _Progress; }
            set
            {
                _Progress = value;
                // Clamped only from above, at 4; the value selects the displayed frame.
                if (_Progress > 4)
                {
                    _Progress = 4;
                }
                GotoAndStop((uint)_Progress);
            }
        }
        public AchivmentGui(Texture2D texture, V2DInstance inst)
            : base(texture, inst)
        {
            // The achievement key is the text between the first and second underscore of the
            // instance name, so "ach_speed_1" gives "speed". A name without an underscore throws
            // IndexOutOfRangeException.
            _AchievementName = inst.InstanceName.Split('_')[1];
            _Id = Achievement.Lookup(_AchievementName);
        }

        public override void Initialize()
        {
            base.Initialize();
            _Text = (TextBox)GetChildByName("txt_todo");
            // null shows empty text at frame 0 before any player data is read.
            UpdateDisplay(null);

            StopAll();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Reads the active player's stored achievement again every frame, casting the
            // "achievement" entry to Achievement.
            UpdateDisplay((Achievement)AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage["achievement"]);
        }

        public void UpdateDisplay(Achievement ac)
        {
            if (ac == null)
            {
                _Text.Text = "";
                Progress = 0;
                return;
            }

            // Only ids ordered before Eiffelturm can show the Done text; later ids always show
            // their description.
            if (_Id < AchievementEnum.Eiffelturm && ac.IsDone(_Id))
            {                
                    _Text.Text = ac.GetName(_Id) + Environment.NewLine + "Done";
            }
            else
            {
                _Text.Text = ac.GetText(_Id);
            }

            Progress = ac.QueryStep(_Id);
        }
    }
}
