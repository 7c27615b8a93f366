/*
 * Drives the main menu screen. It builds menu buttons and other widgets from the
 * "Proto/pidgy_menu" symbol by instance-name prefix, links six buttons into a vertical ring, and
 * switches the screen's child frame for each page. Button activations set the active player, start
 * the game, begin highscore loading or open the buy flow. Each Update also handles B for going
 * back, the quit confirmation, disabling the buy button once the game is no longer a trial, and
 * scrolling a wrapping cloud layer.
 */
using System;
using System.Collections.Generic;
using DDW.Display;
using Alretra.Pidgypoop.Gui;
using Alretra.Rabbit;
using Alretra.Rabbit.Gameplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DDW.V2D;
using Microsoft.Xna.Framework.Input;
using Alretra.Pidgypoop.Entitys;
using Microsoft.Xna.Framework.GamerServices;
using V2DRuntime.Components;
using Highscores2;

namespace Alretra.Pidgypoop
{
    public class MenuScreen : Screen
    {
        Dictionary<string, MenuButton> _MenuButtons = new Dictionary<string, MenuButton>();
        MenuButton mbtn_buy;
        public MenuScreen()
            :base(new SymbolImport("Proto/pidgy_menu"))
        {
            // Lets a change of active player send the menu back from the photo page. The handler
            // is subscribed once, in the constructor.
            AlretraRabbit.Instance.PlayerManager.ActivePlayerChanged += new GamePadPlayerEvent(ActivePlayerChanged);
        }

        public override void Initialize()
        {
            base.Initialize();

            // With no active player set, the next pad that activates a button is accepted, as
            // MenuButton.HandleInput allows.
            AlretraRabbit.Instance.PlayerManager.ClearActivePlayer();

            // Down runs start, highscore, photo, buy, manual, quit and back to start, and Up runs
            // the reverse. All six keys must already be in _MenuButtons, or a lookup throws.
            _MenuButtons["mbtn_start"].Up = _MenuButtons["mbtn_quit"];
            _MenuButtons["mbtn_start"].Down = _MenuButtons["mbtn_highscore"];

            _MenuButtons["mbtn_highscore"].Up = _MenuButtons["mbtn_start"];
            _MenuButtons["mbtn_highscore"].Down = _MenuButtons["mbtn_photo"];

            _MenuButtons["mbtn_photo"].Up = _MenuButtons["mbtn_highscore"];
            _MenuButtons["mbtn_photo"].Down = _MenuButtons["mbtn_buy"];
            
            _MenuButtons["mbtn_buy"].Up = _MenuButtons["mbtn_photo"];
            _MenuButtons["mbtn_buy"].Down = _MenuButtons["mbtn_manual"];

            _MenuButtons["mbtn_manual"].Up = _MenuButtons["mbtn_buy"];
            _MenuButtons["mbtn_manual"].Down = _MenuButtons["mbtn_quit"];

            _MenuButtons["mbtn_quit"].Up = _MenuButtons["mbtn_manual"];
            _MenuButtons["mbtn_quit"].Down = _MenuButtons["mbtn_start"];

            // Start begins selected. Buy is disabled outside trial mode, so navigation skips over
            // it.
            _MenuButtons["mbtn_start"].IsSelected = true;
            mbtn_buy = _MenuButtons["mbtn_buy"];
            mbtn_buy.ButtonDisabled = !Guide.IsTrialMode;


            PlayAll();
            GotoAndPlay(1);
            Stop();
            // cloudSync makes the next Update reset the cloud position.
            cloudSync = true;
        }

        public override void Activate()
        {
            base.Activate();
        }

        public override DDW.Display.Sprite CreateDefaultObject(Microsoft.Xna.Framework.Graphics.Texture2D texture, DDW.V2D.V2DInstance inst)
        {
            string startName = inst.InstanceName;
            string[] splits = startName.Split('_');

            // The prefix before the first underscore chooses the object type; unmatched prefixes
            // fall back to the base factory.
            switch (splits[0])
            {
                case "mbtn":
                    MenuButton btn = new MenuButton(texture, inst);
                    btn.OnMenuAktivate += new MenuButtonDelegate(mbtn_OnMenuAktivate);
                    // A repeated instance name replaces the earlier button in the dictionary.
                    if (!_MenuButtons.ContainsKey(inst.InstanceName))
                        _MenuButtons.Add(inst.InstanceName, btn);
                    else
                        _MenuButtons[inst.InstanceName] = btn;
                    return btn;
                case "highscoreline":
                    // This instance only supplies the prototype for HighScoreLine, so it is hidden
                    // and scheduled for removal.
                    HighScoreLine hsl = new HighScoreLine(texture, inst);
                    hsl.DestroyAfterUpdate();
                    HighScoreLine.Prototype = new V2DInstanceDef(texture, inst, typeof(HighScoreLine));
                    hsl.Visible = false;
                    return hsl;
                case "txt":
                    return new TextBox(texture, inst);
                case "highscore":
                    return new HighScore(texture, inst);
                case "credits":
                    SideScrallScreen credit = new SideScrallScreen(texture, inst);
                    credit.RightMost = 2;
                    return credit;
                case "manual":
                    SideScrallScreen manual = new SideScrallScreen(texture, inst);
                    manual.RightMost = 2;
                    return manual;
                case "achievementslide":
                    SideScrallScreen achievmentScreen = new SideScrallScreen(texture , inst);
                    achievmentScreen.RightMost = 3;
                    return achievmentScreen;
                case "achivment":
                    AchivmentGui gui = new AchivmentGui(texture, inst);
                    return gui;
                case "Clouds":
                    this.menuClouds = new Sprite(texture, inst);
                    return this.menuClouds;

            }

            return base.CreateDefaultObject(texture, inst);
        }
        void mbtn_OnMenuAktivate(MenuButton btn, Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            switch (btn.InstanceName)
            {
                // The pad that pressed start becomes the active player, and its storage is asked
                // to get ready. It is then recorded as the game starter before the game screen is
                // set.
                case "mbtn_start":
                    AlretraRabbit.Instance.PlayerManager.SetActivePlayer(playerIndex);
                    AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage.RequestReady();
                    ProtoScreen.GameStarter = playerIndex;
                    PidgypoopGame.PidgyInstance.SetScreen(ScreenEnum.Game);
                    
                    break;
                case "mbtn_buy":
                    TryBuy(playerIndex);
                    break;
                // The other buttons jump to fixed frames of this screen: 3 for highscore, 2 for
                // photo, 6 for manual and 4 for quit. Photo also claims the active player first.
                case "mbtn_highscore":
                    Highscores2.Storage.Instance.StartLoading();
                    this.GotoAndStop(3);
                    break;
                case "mbtn_photo":
                    AlretraRabbit.Instance.PlayerManager.SetActivePlayer(playerIndex);
                    AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage.RequestReady();
                    this.GotoAndStop(2);
                    break;
                case "mbtn_manual":
                    this.GotoAndStop(6);
                    break;
                case "mbtn_quit":
                    this.GotoAndStop(4);
                    break;
            }
        }
        public static void TryBuy(PlayerIndex index)
        {
            // Nothing happens while the Guide is already showing. Otherwise, a player allowed to
            // buy gets the marketplace, and any other player sees an error message box whose
            // callback does nothing.
            if (Guide.IsVisible)
                return;

            if (AlretraRabbit.Instance.PlayerManager.Resolve(index).IsAlowedToBuyGame)
            {
                Guide.ShowMarketplace(index);
            }
            else
            {
                Guide.BeginShowMessageBox(index, "Not allowed to buy", "You are not allowed to buy this game.",
                    new List<string>() { "OK" }, 0, MessageBoxIcon.Error, BuyErrorCallback, null);
            }
        }

        public static void BuyErrorCallback(IAsyncResult ar)
        {

        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // If the game stops being a trial while buy is still enabled, buy is disabled and the
            // button below it, manual, is selected.
            if (!mbtn_buy.ButtonDisabled && !Guide.IsTrialMode)
            {
                mbtn_buy.ButtonDisabled = !Guide.IsTrialMode;
                mbtn_buy.Down.MenuSelect();
            }
            // Frame 1 is the main page. Frame 4 is the quit page, where Enter, Space or A exits
            // the game.
            switch ((int)CurChildFrame)
            {
                //Homescreen
                case  1:
                    this.UpdateMainMenu(gameTime);
                    break;
                //bye Screen
                case 4:
                    if (AlretraRabbit.Instance.Input.Key.IsHit(Keys.Enter) || AlretraRabbit.Instance.Input.Key.IsHit(Keys.Space) ||
                        AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.A))
                    {
                        AlretraRabbit.Instance.Game.Exit();
                    }
                    break;
            }



            // B on any page returns to frame 1, clears the active player and plays the back sound.
            if (AlretraRabbit.Instance.Input.Pad.IsHit(Buttons.B))
            {
                GotoAndStop(1);
                AlretraRabbit.Instance.PlayerManager.ClearActivePlayer();
                AlretraRabbit.Instance.SoundManager.Play("fx_menu_button_back");
            }
            if (cloudSync)
            {
                cloudSync = false;
                this.menuClouds.Position = new Vector2(-1000.0f, this.menuClouds.Position.Y);
            }
            else
            {
                // Clouds drift left by 68.267 units times the elapsed time from
                // GameTimeExtend.ToFloat. Their width is cached on the first moving frame.
                this.menuClouds.Position = this.menuClouds.Position + new Vector2(-68.267f, 0.0f) * GameTimeExtend.ToFloat(gameTime);
                if (this.cloudWidthBuffer == 0.0f)
                    this.cloudWidthBuffer = this.menuClouds.Width;
                // Wraps the layer by width minus 1280 whenever its right edge falls short of 1280
                // or its left edge moves past 0. For a width of 3000, any x below -1720 is shifted
                // right by 1720.
                if (this.menuClouds.Position.X + this.cloudWidthBuffer - 1280.0f < 0.0f)
                    this.menuClouds.Position = this.menuClouds.Position + new Vector2(this.cloudWidthBuffer - 1280.0f, 0.0f);
                if (this.menuClouds.Position.X > 0.0)
                    this.menuClouds.Position = this.menuClouds.Position - new Vector2(this.cloudWidthBuffer - 1280.0f, 0.0f);
            }
            base.Update(gameTime);
        }

        private Sprite menuClouds;
        private float cloudWidthBuffer = 0.0f;
        /// <summary>
        /// A change of active player while on the photo page, frame 2, sends the menu back to frame
        /// 1.
        /// </summary>
        public void ActivePlayerChanged(GamePadPlayer player)
        {
            if (CurChildFrame == 2)
            {
                GotoAndStop(1);
                AlretraRabbit.Instance.SoundManager.Play("fx_menu_button_back");
            }
        }

        private bool cloudSync = true;
        public void UpdateMainMenu(GameTime gameTime)
        {
        }
    }
}
