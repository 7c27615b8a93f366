/*
 * An end-of-round panel that shows score, place, distance and stage results and handles the replay
 * or quit choice. Each result property stores its value and writes formatted text to its TextBox
 * once Initialize has looked the boxes up. Showing the panel in trial mode brings up the buy-game
 * screen and hides the panel's children. Update reads input only while that buy screen is hidden:
 * X restarts with the pressing pad's player, and Y returns to the menu.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using DDW.Display;
using DDW.V2D;
using Alretra.Rabbit;
using V2DRuntime.Components;

namespace Alretra.Pidgypoop.Gui
{
    public class GameEndScreen : Sprite
    {
        TextBox _TxtScore, _TxtPlace, _TxtDistance, _TxtStage, _TxtScoreLead, _TxtPosLead;

        /// <summary>
        /// A setter updates text only after Initialize has found the boxes. A value set earlier is
        /// stored but not shown until it is set again.
        /// </summary>
        float _Score; public float Score { get { return _Score; } set { _Score = value; if (_TxtScore != null) _TxtScore.Text = _Score.ToString("0"); } }
        int _Place; public int Place { get { return _Place; } set { _Place = value; if (_TxtPlace != null) _TxtPlace.Text = _Place.ToString("0"); } }
        /// <summary>
        /// Distance uses the same 0.00006 factor as the achievement text, so 200000 shows as 12.0
        /// km.
        /// </summary>
        float _Distance; public float Distance { get { return _Distance; } set { _Distance = value; if (_TxtDistance != null) _TxtDistance.Text = (_Distance * 0.00006f).ToString("0.0 km"); } }
        int _StageId; public int StageId { get { return _StageId; } set { _StageId = value; if (_TxtStage != null) _TxtStage.Text = _StageId.ToString("0"); } }
        float _ScoreLead; public float ScoreLead { get { return _ScoreLead; } set { _ScoreLead = value; if (_TxtScoreLead != null) _TxtScoreLead.Text = _ScoreLead.ToString("0"); } }
        int _PosLead; public int PosLead { get { return _PosLead; } set { _PosLead = value; if (_TxtPosLead != null) _TxtPosLead.Text = _PosLead.ToString("0"); } }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            // While ProtoScreen.BuyGameScreen is null only the base visibility changes. Otherwise
            // the buy screen appears only when the panel is shown in trial mode.
            set
            {
                base.Visible = value;
                if(ProtoScreen.BuyGameScreen != null)
                if (value)
                {
                    
                    if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                    {
                        ProtoScreen.BuyGameScreen.Visible = true;
                        SubVisible = false;
                    }
                    else
                    {
                        ProtoScreen.BuyGameScreen.Visible = false;
                        SubVisible = true;
                    }
                }
                else
                {
                    ProtoScreen.BuyGameScreen.Visible = false;
                    SubVisible = true;
                }
            }
        }

        bool _SubVisble = true;
        /// <summary>
        /// Sets every child's visibility together. Assigning the current value does nothing, so
        /// Update can assign true every frame without clearing the active player again.
        /// </summary>
        bool SubVisible
        {
            get { return _SubVisble; }
            set {
                if (_SubVisble == value)
                    return;

                if (value)
                {
                    // Showing the children again releases the active player, so the next X press
                    // can choose one.
                    AlretraRabbit.Instance.PlayerManager.ClearActivePlayer();
                }
                    
                _SubVisble = value;
                foreach (var item in children)
                {
                    item.Visible = value;
                }
            }
        }


        public GameEndScreen(Texture2D tex, V2DInstance inst)
            : base(tex, inst)
        {
            DepthGroup = 10;
        }

        /// <summary>
        /// Caches the result text boxes by child name so the property setters can write to them.
        /// </summary>
        public override void Initialize()
        {
            _TxtScore = (TextBox)GetChildByName("txt_Score");
            _TxtPlace = (TextBox)GetChildByName("txt_Pos");
            _TxtDistance = (TextBox)GetChildByName("txt_Distance");
            _TxtStage = (TextBox)GetChildByName("txt_Stages");
            _TxtScoreLead = (TextBox)GetChildByName("txt_Score_Lead");
            _TxtPosLead = (TextBox)GetChildByName("txt_Pos_Lead");
            base.Initialize();
        }

        
        public override void Update(GameTime gameTime)
        {
            // Input and child updates are skipped while the buy screen is shown.
            // ProtoScreen.BuyGameScreen is read here without a null check, so it must exist
            // whenever Update runs.
            if (!ProtoScreen.BuyGameScreen.Visible )
            {
                SubVisible = true;
                PlayerIndex p;
                // The out parameter gives the pad that pressed X. That pad becomes the game
                // starter and active player, and then the parent resets the round. The parent must
                // be a ProtoScreen for the Reset call.
                if (AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.X, out p))
                {
                    ProtoScreen.GameStarter = p;
                    AlretraRabbit.Instance.PlayerManager.SetActivePlayer(p);
                    AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage.RequestReady();
                    (parent as ProtoScreen).Reset();
                }
                else if (AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.Y, out p))
                {
                    // Y switches to the menu first, then disposes the current game screen.
                    PidgypoopGame.PidgyInstance.SetScreen(ScreenEnum.Menu);
                    ProtoScreen.Instance.Dispose();
                }
                base.Update(gameTime);
            }
        }
    }
}
