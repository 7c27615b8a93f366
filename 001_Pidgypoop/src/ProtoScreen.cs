/*
 * Runs the main gameplay screen of a side-scrolling game. CreateDefaultObject sorts the instances
 * of a V2D symbol import by name into the player, spawn templates, HUD fields and the pause menu.
 * Each Update drains AddQueue and handles pausing. It then steps the base screen, scrolls world
 * objects left by the player's horizontal speed through ApplySpeed, pulls new statics from the
 * range spawner and drains the combo multiplier. AddScore doubles Multi when enough combo points
 * build up, and Update halves it as they run out. Box2D contacts go to both entities' Collision
 * methods. EndGame shows the end screen, submits a highscore outside trial mode and counts a
 * death; Reset, called from Initialize, restores the start state, and Dispose detaches the
 * handlers added by the constructor, Initialize and Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using DDW.V2D;
using Alretra.Pidgypoop.Entitys;
using V2DRuntime.Components;
using Utility = Alretra.Rabbit.Utility;
using Microsoft.Xna.Framework.Input;
using DDW.Display;
using Alretra.Pidgypoop.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Alretra.Rabbit;
using Highscores2;
using Box2D.XNA;
using Alretra.Rabbit.Gameplay;
using Microsoft.Xna.Framework.Media;
using Sprite = DDW.Display.Sprite;

namespace Alretra.Pidgypoop
{
    public class ProtoScreen : V2DScreen, IDisposable
    {
        /// <summary>
        /// Number of ApplySpeed calls between splash sounds: splashes counted in Poop.Splashes are
        /// batched, so the sound plays only on calls where SplashTimeCounter is a multiple of 10.
        /// </summary>
        const int SplashTimeSoundIntervall = 10;

        /// <summary>
        /// Pad index checked for disconnection by Update and the resume handler, and used as the
        /// player of the highscore that EndGame submits.
        /// </summary>
        public static PlayerIndex GameStarter;

        Sprite _PauseMenue;
        /// <summary>
        /// Static, created hidden from the "buyscreen" instance in CreateDefaultObject.
        /// </summary>
        public static Sprite BuyGameScreen;

        MenuButton mbtn_resume;
        MenuButton mbtn_buy;
        MenuButton mbtn_menu;

        GameEndScreen GameEndScreen;

        /// <summary>
        /// Toggles every HUD part together and returns early when the value is unchanged. The HUD
        /// fields must already exist, and the "GameNextLandmark" and "_poop_bar_all" children are
        /// used without a null check.
        /// </summary>
        public bool GuiVisible { get { return _GuiVisible; } set {
            if (_GuiVisible == value) return;

            _GuiVisible = value; 

            _TxtScore.Visible = value;
            _TxtMulti.Visible = value;

            _GameGuiSpalsh.Visible = value;
            _TxtMultiSplash.Visible = value;
            _LiveDisplay.Visible = value;
            this.GetChildByName("GameNextLandmark").Visible = value;

            GetChildByName("_poop_bar_all").Visible = value;
            _PoopMultiBar.Visible = value;
            _MultiPoopOutline.Visible = value;

            _GameGuiSpalsh.Visible = value;
            }
        }
        /// <summary>
        /// The player counts as on screen while its Y position is greater than 0; Update shows the
        /// off-screen indicator otherwise.
        /// </summary>
        public bool PidgyOnScreen { get { return (_Pidgy.Position.Y > 0); } }

        public Pidgy Pidgy { get { return _Pidgy; } }
        TextBox _TxtScore;
        TextBox _TxtMulti; 
        Sprite _GameGuiSpalsh;
        TextBox _TxtMultiSplash;
        /// <summary>
        /// Time the multiplier splash stays fully opaque before Update starts fading it; set to 1
        /// on each multiplier change.
        /// </summary>
        float _MultiSplashTimer;
        float _MultiSplashValue;

        Sprite _PoopMultiBar;
        Sprite _MultiPoopOutline;

        Popup _AchievementPopup;
        TextBox _AchievementPopupText;

        
        /// <summary>
        /// Sum of the buffered elapsed time over all gameplay updates; Reset sets it back to 0.
        /// </summary>
        float _TotalTime;
        /// <summary>
        /// Sum of the player's horizontal speed over all updates; shown on the end screen and
        /// stored as the highscore statistic.
        /// </summary>
        float _TotalDistance;
        float _Score;
        /// <summary>
        /// Combo points toward the next multiplier doubling; AddScore adds to it and Update drains
        /// it.
        /// </summary>
        float _MultiScore;
        /// <summary>
        /// Time left before Update starts draining _MultiScore: 0.5 after each hit, 5 after a
        /// doubling.
        /// </summary>
        float _MultiSaveTime;
        
        /// <summary>
        /// Cooldown before a lower multiplier may trigger another voice line; counted down in
        /// Update.
        /// </summary>
        float _MultiVocTimer;

        
        /// <summary>
        /// Also writes the score, rounded to a whole number, into the score text. The null check
        /// lets Score be set before txt_score exists.
        /// </summary>
        public float Score {
            get { return _Score; }
            set { 
                _Score = value;
                if (_TxtScore != null)
                    _TxtScore.Text = _Score.ToString("0");
            }
        }
        /// <summary>
        /// Upper clamp for Multi.
        /// </summary>
        float _MultiMax = 32;
        float _Multi = 1;
        /// <summary>
        /// Combo points lost per unit of elapsed time once _MultiSaveTime has run out.
        /// </summary>
        float _MultiScoreDirpRate = 10;
        /// <summary>
        /// Combo points needed to double the multiplier.
        /// </summary>
        float _MultiAddAmmount = 50;
        /// <summary>
        /// Divisor for combo points gained in AddScore, kept between 1 and 7 on the way up.
        /// </summary>
        float _MultiLevel = 1;
        /// <summary>
        /// Multiplier at which a voice line plays even while the cooldown is running.
        /// </summary>
        float _MultiVocAllow = 8;
        public float Multi {
            get { return _Multi; }
            // Clamps to the range 1 to _MultiMax and does nothing if the result equals the current
            // value. In the constructor Multi = 1 matches the initial _Multi, so the setter
            // returns before it touches the text fields.
            set {
                float newMulti = value;
                if (newMulti < 1)
                    newMulti = 1;
                if (newMulti > _MultiMax)
                    newMulti = _MultiMax;

                if (_Multi == newMulti)
                    return;
                float multidiff = newMulti - _Multi;
                _Multi = newMulti;
                _TxtMulti.Text = _Multi.ToString();
                // The outline frame is the rounded square root of the multiplier: 2 gives frame 1,
                // 8 gives 3, 16 gives 4 and 32 gives 6.
                _MultiPoopOutline.GotoAndStop(Convert.ToUInt32(Math.Sqrt(_Multi)));

                // The value is clamped to at least 1, so the "x 0" format applies: a multiplier of
                // 4 shows "x 4".
                _MultiSplashValue = _Multi;
                if (_MultiSplashValue > 0)
                    _TxtMultiSplash.Text = _MultiSplashValue.ToString("x 0");
                else
                    _TxtMultiSplash.Text = _MultiSplashValue.ToString("0");
                _MultiSplashTimer = 1;
                // While the GUI is hidden, the value and texts still update, but the splash is not
                // shown and no sound plays.
                if (!_GuiVisible)
                    return;

                _TxtMultiSplash.Visible = true;
                _GameGuiSpalsh.Visible = true;
                _TxtMultiSplash.Alpha = 1;
                _GameGuiSpalsh.Alpha = 1;

                // Sound only plays on increases, and only when the multiplier has reached
                // _MultiVocAllow or the cooldown has expired.
                if (multidiff > 0)
                {
                    if (_MultiVocAllow <= _Multi || _MultiVocTimer <= 0)
                    {
                        // 8, 16 and 32 play combo voice lines and raise _MultiVocAllow to the next
                        // tier. For example, after the 8 line only 16 can interrupt the cooldown.
                        // Any other value plays the generic sound and sets the tier back to 8.
                        switch ((int)_Multi)
                        {
                            case 16:
                                AlretraRabbit.Instance.SoundManager.Play("voc_combo_ultrashit");
                                _MultiVocAllow = 32;
                                break;
                            case 8:
                                AlretraRabbit.Instance.SoundManager.Play("voc_combo_megashit");
                                _MultiVocAllow = 16;
                                break;
                            case 32:
                                AlretraRabbit.Instance.SoundManager.Play("voc_combo_monstershit");
                                _MultiVocAllow = 64;
                                break;
                            default:
                                AlretraRabbit.Instance.SoundManager.Play("fx_multiplier_up");
                                _MultiVocAllow = 8;
                                break;
                        }
                        // Restarts the cooldown; Update lowers it by the buffered elapsed time.
                        _MultiVocTimer = 10;
                    }
                }
            }
        }

        /// <summary>
        /// Statics scrolled by ApplySpeed; it holds "static" scenery, spawned objects and the start
        /// building.
        /// </summary>
        List<StaticEntity> _Statics = new List<StaticEntity>();
        /// <summary>
        /// Holds the templates by name and decides from the distance travelled when the next object
        /// spawns.
        /// </summary>
        RangeSpawn<StaticEntity> _Spawn = new RangeSpawn<StaticEntity>();

        /// <summary>
        /// Objects moved left through PhysPos in ApplySpeed and destroyed once past X -1000.
        /// </summary>
        List<Movable> _Movables = new List<Movable>();

        TextBox _TxtLandmarkDistance;

        Sprite _GameOutOfScreen;
        Sprite _OutOfScreenPidgy;

        /// <summary>
        /// Set when the player resumes with the starter pad still disconnected, so the disconnect
        /// check in Update does not reopen the pause menu at once; Reset clears it.
        /// </summary>
        bool _IgnoreGamePadDisconnect;

        Pidgy _Pidgy;
        /// <summary>
        /// Template for score popups, also handed to Target.ScorePoopUp.
        /// </summary>
        V2DInstanceDef _PopUpScore;

        /// <summary>
        /// Static reference to the most recently constructed screen.
        /// </summary>
        public static ProtoScreen Instance;
        Entity _LiveDisplay;

        /// <summary>
        /// Incremented on each ApplySpeed call to pace the splash sound.
        /// </summary>
        int SplashTimeCounter = 0;

        /// <summary>
        /// Sets the Box2D iteration counts, registers the static instance, hooks player-change and
        /// highscore events and starts loading highscores. The level info, spawn elements and spawn
        /// groups in the content XML files are loaded into _Spawn and Target; the name-keyed
        /// templates are added through CreateDefaultObject.
        /// </summary>
        public ProtoScreen() : base(new SymbolImport("Proto/pidgy_main"))
        {
            this.velocityIterations = 4;
            this.positionIterations = 5;

            Instance = this;
            AlretraRabbit.Instance.PlayerManager.ActivePlayerChanged += PlayerManager_ActivePlayerChanged;
            Highscores2.Storage.Instance.StartLoading();
            Highscores2.Storage.Instance.NewHighscoreFound += Instance_NewHighscoreFound;

            LevelLoader.LoadLevel("Content/levelinfo.xml", _Spawn);
            Target.Spawns = SpawnLoader.GetElements("Content/Spawn.xml");
            var _SpawnGroups = SpawnGroupLoader.GetAll("Content/spawn-groups.xml");
            foreach (var item in _SpawnGroups)
            {
                _Spawn.AddGroup(item.Group, item.ObjectName, item.Distance);
            }

            // Score is null-safe, and Multi returns early because 1 equals its initial value, so
            // neither setter needs the text boxes here.
            this.Score = 0;
            this.Multi = 1;
        }

        /// <summary>
        /// Detaches the handlers attached in the constructor, in Initialize and in Reset. The
        /// pause-button handlers are only removed when the pause menu exists, matching the
        /// condition under which Initialize added them.
        /// </summary>
        public void Dispose()
        {
            if (_PauseMenue != null)
            {
                mbtn_resume.OnMenuAktivate -= new MenuButtonDelegate(mbtn_resume_OnMenuAktivate);
                mbtn_buy.OnMenuAktivate -= new MenuButtonDelegate(mbtn_buy_OnMenuAktivate);
                mbtn_menu.OnMenuAktivate -= new MenuButtonDelegate(mbtn_menu_OnMenuAktivate);
            }
            Highscores2.Storage.Instance.NewHighscoreFound -= new HighscoreEventHandler(Instance_NewHighscoreFound);
            AlretraRabbit.Instance.PlayerManager.ActivePlayerChanged -= new GamePadPlayerEvent(PlayerManager_ActivePlayerChanged);
            Achievement.AchievmentUnlocet -= new AchievmentUnlocetDelegate(Instance_AchievmentUnlocet);
        }
        
        /// <summary>
        /// A player change ends the game at once if background loading has finished. Otherwise a
        /// countdown of 5 Update calls ends it later.
        /// </summary>
        void PlayerManager_ActivePlayerChanged(GamePadPlayer player)
        {
            if (this.BackGroundLoadComplite)
                EndGame();
            else
                _PlayerLoggedOutBeforeLoadingCounter = 5;
        }

        /// <summary>
        /// Only reacts when the reported score equals the current score rounded with
        /// Convert.ToInt32, the same rounding EndGame uses for its submission, so 1234.6 matches an
        /// entry of 1235. Place is set to the reported rank plus one.
        /// </summary>
        void Instance_NewHighscoreFound(object sender, HighscoreEventArgs e)
        {
            if (e.Score.Score != Convert.ToInt32(this.Score))
                return;

            var end = (GameEndScreen)GetChildByName("GameEndScreen");
            end.Place = e.RankInGamertagAndGametype + 1;
            end.ScoreLead = 0;
            end.PosLead = 1;

        }

        

        /// <summary>
        /// Adds the score times the multiplier and also credits it to the active player's
        /// achievements, so an active player with "achievement" storage is expected. Combo points
        /// grow by score / _MultiLevel. Example: at level 1 two hits of 30 give 60, which is over
        /// 50, so 10 remain, Multi goes from 1 to 2 and the level becomes 2. The next 30-point hit
        /// then adds only 15.
        /// </summary>
        public void AddScore(float score, Vector2 Pos)
        {
            this.Score += score * _Multi;
            var ach = AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage["achievement"] as Achievement;
            ach.Add(AchievementEnum.Score, score * _Multi);
            _MultiScore += score / _MultiLevel;
            _MultiSaveTime = 0.5f;
            if (_MultiScore > _MultiAddAmmount)
            {
                _MultiSaveTime = 5;
                _MultiScore -= _MultiAddAmmount;
                this.Multi *= 2;
                _MultiLevel++;
                if (_MultiLevel > 7)
                    _MultiLevel = 7;
                AlretraRabbit.Instance.SoundManager.Play("fx_multiplier_up");
            }
        }

        /// <summary>
        /// Sorts instances by a case-insensitive name prefix, and the first matching prefix wins.
        /// Template instances return a placeholder sprite that is hidden and destroyed after the
        /// update, while a V2DInstanceDef is kept for creating copies later.
        /// </summary>
        public override DDW.Display.Sprite CreateDefaultObject(Texture2D texture, V2DInstance inst)
        {
            Sprite tmp;
            // Each "poop" instance replaces Poop.BasePoop, so the last one seen is used.
            if ((inst.InstanceName.Length >= 4) && (inst.InstanceName.Substring(0, 4).ToLower() == "poop"))
            {
                tmp = new Sprite(texture, inst);
                Poop.BasePoop = new V2DInstanceDef(texture, inst, typeof(Poop));
                tmp.Visible = false;
                tmp.DestroyAfterUpdate();
                return tmp;
            }
            // The player entity; it is kept in _Pidgy and stays on the display list.
            if ((inst.InstanceName.Length >= 5) && (inst.InstanceName.Substring(0, 5).ToLower() == "pidgy"))
            {
                _Pidgy = new Pidgy(texture, inst);
                return _Pidgy;
            }
            if ((inst.InstanceName.Length >= 6) && (inst.InstanceName.Substring(0, 6).ToLower() == "bullet"))
            {
                // Only the first "bullet" instance becomes the bullet template.
                if (Bullet.Def == null)
                    Bullet.Def = new V2DInstanceDef(texture, inst, typeof(Bullet));
                tmp = new Sprite(texture, inst);
                tmp.Visible = false;
                tmp.DestroyAfterUpdate();
                return tmp;
            }
            if ((inst.InstanceName.Length >= 5) && (inst.InstanceName.Substring(0, 5).ToLower() == "enemy"))
            {
                tmp = new Sprite(texture, inst);
                
                // The key is cut at the second underscore, so "enemy_a_3" is stored as "enemy_a";
                // the name needs at least two underscores for Substring to succeed.
                int index = inst.InstanceName.IndexOf('_');
                index = inst.InstanceName.IndexOf('_', index + 1);
                string tmpname = inst.InstanceName.Substring(0, index);
                _Spawn.AddDef(tmpname, new V2DInstanceDef(texture, inst, typeof(Enemy)));
                tmp.Visible = false;
                tmp.DestroyAfterUpdate();
                return tmp;
            }
            if ((inst.InstanceName.Length >= 6) && (inst.InstanceName.Substring(0, 6).ToLower() == "static"))
            {
                StaticEntity tmps = new StaticEntity(texture, inst);
                _Statics.Add(tmps);
                return tmps;
            }

            if ((inst.InstanceName.Length >= 6) && (inst.InstanceName.Substring(0, 6).ToLower() == "target"))
            {
                tmp = new Sprite(texture, inst);

                // Same key rule as for enemies, but a name without a second underscore, such as
                // "target_x", is used whole.
                int index = inst.InstanceName.IndexOf('_');
                index = inst.InstanceName.IndexOf('_', index + 1);
                if (index < 0)
                    index = inst.InstanceName.Length;
                string tmpname = inst.InstanceName.Substring(0, index);
                _Spawn.AddDef(tmpname, new V2DInstanceDef(texture, inst, typeof(Target)));
                tmp.Visible = false;
                tmp.DestroyAfterUpdate();
                // Recomputes the next spawn point after each new template.
                _Spawn.CalcNextSpawn();
                return tmp;
            }

            // Obstacles are keyed by their full name; Reset creates "obstacle_startbuilding" this
            // way.
            if ((inst.InstanceName.Length >= 8) && (inst.InstanceName.Substring(0, 8).ToLower() == "obstacle"))
            {
                tmp = new Sprite(texture, inst);
                string tmpname = inst.InstanceName;
                _Spawn.AddDef(tmpname, new V2DInstanceDef(texture, inst, typeof(Obstacle)));
                tmp.Visible = false;
                tmp.DestroyAfterUpdate();
                _Spawn.CalcNextSpawn();
                return tmp;
            }
            // Only the listed text box names are stored in fields; any other "txt" instance is
            // returned without being bound to a field.
            if ((inst.InstanceName.Length >= 3) && (inst.InstanceName.Substring(0, 3).ToLower() == "txt"))
            {
                TextBox txt = new TextBox(texture, inst);
                switch (inst.InstanceName)
                {
                    case "txt_score":
                        _TxtScore = txt;
                        txt.Text = "0";
                        break;
                    case "txt_multi":
                        _TxtMulti = txt;
                        txt.Text = "1";
                        break;
                    case "txt_multisplash":
                        _TxtMultiSplash = txt;
                        break;

                    case "txt_LandmarkDistance":
                        _TxtLandmarkDistance = txt;
                        break;
                    case "txt_AchievementPopup":
                        _AchievementPopupText = txt;
                        break;

                }
                return txt;
            }
            // "popup_score" becomes the shared score-popup template and its placeholder is
            // destroyed; other popups stay as they are.
            if ((inst.InstanceName.Length >= 5) && (inst.InstanceName.Substring(0, 5).ToLower() == "popup"))
            {
                Popup tmpp = new Popup(texture, inst);
                string tmp2 = inst.InstanceName;
                switch (tmp2)
                {
                    case "popup_score":
                        _PopUpScore = new V2DInstanceDef(texture, inst, typeof(ScorePopup));
                        Target.ScorePoopUp = _PopUpScore;
                        tmpp.DestroyAfterUpdate();
                        break;
                }
                return tmpp;
            }
            if ((inst.InstanceName.Length >= 4) && (inst.InstanceName.Substring(0, 4).ToLower() == "mbtn"))
                return new MenuButton(texture, inst);

            // The remaining instances are matched by their whole name, ignoring case.
            switch (inst.InstanceName.ToLower())
            {
                case "gameendscreen":
                    return new GameEndScreen(texture, inst);
                case "livedisplay":
                    _LiveDisplay = new Entity(texture, inst);
                    return _LiveDisplay;
                case "gameguisplash":
                    _GameGuiSpalsh = new DDW.Display.Sprite(texture, inst);
                    return _GameGuiSpalsh;
                case "pickup_hp":
                    Sprite tmphp = new DDW.Display.Sprite(texture, inst);
                    _Spawn.AddDef("pickup_hp", new V2DInstanceDef(texture, inst, typeof(HpPickUp)));
                    tmphp.DestroyAfterUpdate();
                    return tmphp; 
                case "gameoutofscreen":
                    _GameOutOfScreen = new DDW.Display.Sprite(texture, inst);
                    return _GameOutOfScreen;
                case "outofscreenpidgy":
                    _OutOfScreenPidgy = new DDW.Display.Sprite(texture, inst);
                    return _OutOfScreenPidgy;
                case "_poopmultibar":
                    _PoopMultiBar = new DDW.Display.Sprite(texture, inst);
                    return _PoopMultiBar;
                case "multipoopoutline":
                    _MultiPoopOutline = new DDW.Display.Sprite(texture, inst);
                    return _MultiPoopOutline;
                case "pause_menu":
                    _PauseMenue = new Sprite(texture, inst);
                    _PauseMenue.DepthGroup = 10;
                    return _PauseMenue;
                case "missile_":
                    Sprite tmps = new Sprite(texture, inst);
                    Missile.Def = new V2DInstanceDef(texture, inst, typeof(Missile));
                    tmps.DestroyAfterUpdate();
                    return tmps;
                case "achievementpopup":
                    _AchievementPopup = new Popup(texture, inst);
                    _AchievementPopup.Visible = false;
                    _AchievementPopup.MaxTimeAllive = 3f;
                    return _AchievementPopup;
                case "buyscreen":
                    BuyGameScreen = new BuyGameScreen(texture, inst);
                    BuyGameScreen.Visible = false;
                    return BuyGameScreen;


            }
            // Names not handled here go to the base V2D factory.
            return base.CreateDefaultObject(texture, inst);
        }

        /// <summary>
        /// Calls base initialization, then sets Box2D gravity to zero, prepares the player's poop,
        /// runs Reset and binds the end screen and pause buttons. Reset only runs when a player
        /// instance was created.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.world.Gravity = new Vector2(0f, 0f);
            if (_Pidgy != null)
                _Pidgy.InitPoop();
            Reset();

            this.GameEndScreen = (GameEndScreen)GetChildByName("GameEndScreen");

            if (_PauseMenue != null)
            {
                mbtn_resume = (MenuButton)_PauseMenue.GetChildByName("mbtn_resume");
                mbtn_buy = (MenuButton)_PauseMenue.GetChildByName("mbtn_pause_buy");
                mbtn_menu = (MenuButton)_PauseMenue.GetChildByName("mbtn_menu");

                // The three buttons form a vertical ring: Down goes from resume to buy to menu and
                // back to resume, and Up goes the other way.
                mbtn_resume.Up = mbtn_menu;
                mbtn_resume.Down = mbtn_buy;
                mbtn_buy.Up = mbtn_resume;
                mbtn_buy.Down = mbtn_menu;
                mbtn_menu.Up = mbtn_buy;
                mbtn_menu.Down = mbtn_resume;

                mbtn_resume.IsSelected = true;


                mbtn_resume.OnMenuAktivate += new MenuButtonDelegate(mbtn_resume_OnMenuAktivate);
                mbtn_buy.OnMenuAktivate += new MenuButtonDelegate(mbtn_buy_OnMenuAktivate);
                mbtn_menu.OnMenuAktivate += new MenuButtonDelegate(mbtn_menu_OnMenuAktivate);
                _PauseMenue.Visible = false;
            }
        }

        /// <summary>
        /// Marks achievements for saving, switches to the menu screen and disposes this screen to
        /// detach its handlers.
        /// </summary>
        void mbtn_menu_OnMenuAktivate(MenuButton btn, PlayerIndex index)
        {
            var ach = AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage["achievement"] as Achievement;
            ach.RequreSave = true;
            PidgypoopGame.PidgyInstance.SetScreen(ScreenEnum.Menu);
            Dispose();
        }

        void mbtn_buy_OnMenuAktivate(MenuButton btn, PlayerIndex index)
        {
            MenuScreen.TryBuy(index);
        }

        /// <summary>
        /// If the starter pad is still disconnected, the ignore flag stops Update from reopening
        /// the menu on the next frame.
        /// </summary>
        void mbtn_resume_OnMenuAktivate(MenuButton btn, PlayerIndex index)
        {
            _PauseMenue.Visible = false;
            if (!AlretraRabbit.Instance.Input.Pad.IsConnected(ProtoScreen.GameStarter))
                _IgnoreGamePadDisconnect = true;
        }

        /// <summary>
        /// Before initialization it only sets a flag; Update then calls EndGame again. The two
        /// guards make the rest run only once per game: it stops if the end screen is already shown
        /// or the multiplier text is already hidden.
        /// </summary>
        public void EndGame()
        {
            if (Pidgy.isActive)
                Pidgy.Die();

            if (!this.isInitialized)
            {
                _UserChangedDuringLoading = true;
                return;
            }
            if (GameEndScreen.Visible)
                return;
            if (!_TxtMulti.Visible)
                return;
            GuiVisible = false;

            this.GetChildByName("GameGui").Visible = false;
            ClearStage();
            GameEndScreen.Visible = true;
            GameEndScreen.Score = _Score;
            GameEndScreen.Distance = _TotalDistance;
            // StageId is shown one higher than the spawner's value, while the highscore note
            // stores the raw value.
            GameEndScreen.StageId = this._Spawn.StageId + 1;
            // Place stays 0 unless Instance_NewHighscoreFound reports a rank for this score.
            GameEndScreen.Place = 0;
            PlayerIndex index = ProtoScreen.GameStarter;
            Highscore hs;
            if (!Guide.IsTrialMode)
            {
                hs = new Highscore(index, Convert.ToInt32(Score));
                hs.Statistic = Convert.ToInt32(_TotalDistance);
                hs.Note = _Spawn.StageId.ToString();
                Highscores2.Storage.Instance.AddHighscore(hs, false);
            }

            if (AlretraRabbit.Instance.PlayerManager.ActivePlayer != null)
            {
                var ach = AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage["achievement"] as Achievement;
                ach.Add(AchievementEnum.Death, 1);
                // Unsubscribes the achievement popup so none appears over the end screen; Reset
                // subscribes it again.
                Achievement.AchievmentUnlocet -= new AchievmentUnlocetDelegate(Instance_AchievmentUnlocet);
                ach.RequreSave = true;
            }
        }

        int debugcounter;
        /// <summary>
        /// Runs in this order: drain the add queue, handle pausing, update the base screen and the
        /// player, scroll and spawn, then update the HUD and the multiplier and run any deferred
        /// game end.
        /// </summary>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {


            Utility.PerformanceMonitor.OpenBreakpoint("ProtScreen.Update");

            // debugcounter counts consecutive frames whose buffered elapsed time is at most 0.020
            // and resets on a longer frame.
            if (GameTimeExtend.timeElapsedBufferd > 0.020f)
            {
                debugcounter = 0;
            }
            else
            {
                debugcounter++;
            }
            // Objects queued since the last frame join the display list before base.Update steps
            // the world.
            while (AddQueue.Count > 0)
            {
                AddChild(AddQueue.Dequeue());
            }
            KeyboardState ks = Microsoft.Xna.Framework.Input.Keyboard.GetState();

            if (!GameEndScreen.Visible)
            {
                // The pause menu toggles on R, on Start, or when the starter pad disconnects while
                // the menu is hidden. No toggle happens while the end screen is shown.
                if (ks.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.R)
                    || AlretraRabbit.Instance.Input.Pad.IsHit(Microsoft.Xna.Framework.Input.Buttons.Start)
                    || ((!_PauseMenue.Visible)
                    && !_IgnoreGamePadDisconnect
                    && !AlretraRabbit.Instance.Input.Pad.IsConnected(ProtoScreen.GameStarter)))
                {
                    _PauseMenue.Visible = !_PauseMenue.Visible;
                    mbtn_resume.MenuSelect();
                    mbtn_buy.MenuDeselect();
                    mbtn_menu.MenuDeselect();
                }
            }
            bool showsplash = _PauseMenue.Visible;

            if (showsplash)
            {
                // If the end screen appeared while the menu was open, the menu is closed and the
                // frame continues as normal gameplay.
                if (GameEndScreen.Visible)
                {
                    _PauseMenue.Visible = false;
                }
                else
                {
                    // Outside trial mode the buy button is disabled once, and if it was selected
                    // the selection moves to its Down neighbour, the menu button.
                    if (!mbtn_buy.ButtonDisabled && !Guide.IsTrialMode)
                    {
                        mbtn_buy.ButtonDisabled = !Guide.IsTrialMode;
                        if (mbtn_buy.IsSelected)
                            mbtn_buy.Down.MenuSelect();
                    }

                    // While paused, hz is 0 and only the pause menu updates; returning here skips
                    // the world, spawning and HUD for this frame.
                    hz = 0;
                    _PauseMenue.Update(gameTime);
                    return;
                }
            }
            else
                hz = 60f;
            if (_Pidgy == null)
                return;
            Missile.Target = _Pidgy;
            base.Update(gameTime);
            if (!_Pidgy.IsAlive)
                EndGame();
            Vector2 speed = _Pidgy.Speed;
            // Height is measured up from 720, so a player at Y 600 gives a height of 120.
            ApplySpeed(speed.X, 720 - _Pidgy.Position.Y);
            _TotalDistance += speed.X;
            _TotalTime += GameTimeExtend.timeElapsedBufferd;

            _Spawn.AddDistance(speed.X);
            if (_Spawn.IsSpawnReady())
            {
                // A spawned object enters at X 1500, Y 600, is tracked in _Statics and added to
                // the display list.
                StaticEntity tmpStatic = _Spawn.PullSpawn();
                tmpStatic.Position = new Vector2(1500, 600);
                _Statics.Add(tmpStatic);
                this.AddChild(tmpStatic);
            }
            StaticEntity.ActiveScene = _Spawn.Stage.Background;
            // The life display plays the sub-animation whose index is the player's HP.
            _LiveDisplay.PlaySubAnim((uint)_Pidgy.Hp);

            if (_TxtMultiSplash.Visible)
            {
                _MultiSplashTimer -= GameTimeExtend.timeElapsedBufferd;
                if (_MultiSplashTimer <= 0)
                {
                    // After the hold time, alpha drops by 4 per unit of elapsed time, so the
                    // splash fades out in 0.25 time units.
                    _TxtMultiSplash.Alpha -= 4 * GameTimeExtend.timeElapsedBufferd;
                    _GameGuiSpalsh.Alpha -= 4 * GameTimeExtend.timeElapsedBufferd;
                    if (_TxtMultiSplash.Alpha < 0)
                    {
                        _TxtMultiSplash.Visible = false;
                        _GameGuiSpalsh.Visible = false;
                    }
                }
            }
            // The distance to the stage end plus 2000 is scaled by 0.0006, rounded up and shown in
            // tenths. For example, 8000 gives 10000 * 0.0006 = 6, shown as "0.6 km", and 10500
            // gives 7.5, rounded up to 8, shown as "0.8 km".
            _TxtLandmarkDistance.Text = ((Math.Ceiling((_Spawn.DistanceToSageEnd + 2000) * 0.0006f) * 0.1).ToString("0.0 km"));
            // A negative distance to the stage end hides the landmark display; it reappears once
            // the distance is non-negative again.
            if (_Spawn.DistanceToSageEnd < 0)
            {
                GetChildByName("GameNextLandmark").Visible = false;
                _TxtLandmarkDistance.Visible = false;
            }
            else
                if (_TxtLandmarkDistance.Visible == false)
                {
                    GetChildByName("GameNextLandmark").Visible = true;
                    _TxtLandmarkDistance.Visible = true;
                }

            _GameOutOfScreen.Visible = !PidgyOnScreen;
            _OutOfScreenPidgy.Rotation = _Pidgy.Rotation;
            if (_GameOutOfScreen.Visible)
            {
                // The indicator shrinks with the height above the top edge: Y -600 gives a height
                // of 600 and a scale of 2400/3000 = 0.8.
                float inScreenHeight = 0 - _Pidgy.Position.Y;
                _OutOfScreenPidgy.Scale = Vector2.One * ((3000 - inScreenHeight) / 3000);
            }
            // Once the hold has run out, combo points drain. If they drop below 0 while Multi is
            // above 1, they are refilled by 50 and the level goes down, and Multi is halved only
            // when the level is below 7. At Multi 1 the points stop at 0.
            if (_MultiSaveTime > 0)
                _MultiSaveTime -= GameTimeExtend.timeElapsedBufferd;
            else
            {
                _MultiScore -= _MultiScoreDirpRate * GameTimeExtend.timeElapsedBufferd;
                if (_MultiScore < 0)
                {
                    if (Multi > 1)
                    {
                        _MultiScore += _MultiAddAmmount;
                        if (_MultiLevel < 7)
                            this.Multi /= 2;
                        _MultiLevel--;

                    }
                    else
                        _MultiScore = 0;
                }
            }
            if (_MultiVocTimer > 0)
                _MultiVocTimer -= GameTimeExtend.timeElapsedBufferd;
            // The bar width is the fraction of the threshold reached, so 25 points give a scale of
            // 0.5.
            if (_PoopMultiBar != null)
                _PoopMultiBar.Scale = new Vector2(_MultiScore / _MultiAddAmmount, 1);

            // Ends a game deferred by EndGame before initialization, or by a player change that
            // happened before loading finished.
            if (_UserChangedDuringLoading)
            {
                _UserChangedDuringLoading = false;
                EndGame();
            }
            else if (_PlayerLoggedOutBeforeLoadingCounter > 0)
            {
                _PlayerLoggedOutBeforeLoadingCounter--;
                if (_PlayerLoggedOutBeforeLoadingCounter == 0)
                    EndGame();

            }

            // Scene transitions are enabled after the first gameplay update; Reset disables them.
            StaticEntity.SceneTransActive = true;
            Utility.PerformanceMonitor.CloseBreakpoint("ProtScreen.Update");
        }

        bool _GuiVisible;

        int _PlayerLoggedOutBeforeLoadingCounter;
        bool _UserChangedDuringLoading;

        /// <summary>
        /// Advances the stage id and adds the stage distance less 1000 to the spawner's travelled
        /// distance.
        /// </summary>
        public void SkippStage()
        {
            _Spawn.StageId += 1;
            _Spawn.AddDistance(_Spawn.StageDistance - 1000);
        }

        /// <summary>
        /// Called once per gameplay update with the player's horizontal speed and its height above
        /// 720. It credits the distance to achievements, sets the poop ground line, scrolls
        /// bullets, movables and statics, and paces the splash sound.
        /// </summary>
        public void ApplySpeed(float speed, float height)
        {
            Utility.PerformanceMonitor.OpenBreakpoint("ProtScreen.ApplySpeed");
            if (AlretraRabbit.Instance.PlayerManager.ActivePlayer != null)
            {
                var ach = AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage["achievement"] as Achievement;
                ach.Add(AchievementEnum.Distance, speed);
            }
            // With the height clamped at 660, the ground line Poop.GroundPos = 610 + (height -
            // 250) / 410 * 20 gives 630 at 660, 610 at 250 and 600 at 45.
            if (height > 660)
                height = 660;
            Poop.GroundPos = 660 - 50 + (height - 250) / 410 * 20;

            _Pidgy.UpdatePoop(speed, height);
            Bullet.ApplyBulledSpeed(speed, height);

            for (int i = 0; i < _Movables.Count; i++)
            {
                Movable item = _Movables[i];
                item.PhysPos -= new Vector2(speed, 0);
                if (item.Position.X < -1000)
                {
                    item.DestroyAfterUpdate();
                    // Stepping i back after RemoveAt keeps the next item from being skipped; the
                    // same applies in the statics loop.
                    _Movables.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < _Statics.Count; i++)
            {
                StaticEntity item = _Statics[i];
                item.ApplySpeed(speed, height);
                // Statics that report they are off stage leave the list, but are not destroyed
                // here.
                if (!item.IsOnStage)
                {
                    _Statics.RemoveAt(i);
                    i--;
                }
            }
            SplashTimeCounter++;
            if ((Poop.Splashes > 0) && (SplashTimeCounter % SplashTimeSoundIntervall == 0))
            {
                Poop.Splashes = 0;
                AlretraRabbit.Instance.SoundManager.Play("fx_hit_splash", true);

            }

            Utility.PerformanceMonitor.CloseBreakpoint("ProtScreen.ApplySpeed");
        }

        /// <summary>
        /// Reads the user data of both colliding bodies and ignores the contact if either is null.
        /// Each side with a known entity type gets Collision with the other side and that side's
        /// type. Both objects must be V2DSprite instances for the casts to succeed.
        /// </summary>
        public override void BeginContact(Contact contact)
        {
            Utility.PerformanceMonitor.OpenBreakpointIncr("ProtoScrren.BeginContact");
            object tmp1 = contact.GetFixtureA().GetBody().GetUserData();
            object tmp2 = contact.GetFixtureB().GetBody().GetUserData();
            if ((tmp1 == null) || (tmp2 == null))
                return;      

            EntityType et1 = EntityIdent.Lookup(tmp1.GetType());
            EntityType et2 = EntityIdent.Lookup(tmp2.GetType());
            
            if (et1 != EntityType.Unknown)
                ((Entity)tmp1).Collision((V2DSprite)tmp2,et2);
            if (et2 != EntityType.Unknown)
                ((Entity)tmp2).Collision((V2DSprite)tmp1, et1);

            Utility.PerformanceMonitor.CloseBreakpointIncr("ProtoScrren.BeginContact");
        }

        /// <summary>
        /// Returns true when t implements Interface; Type.GetInterfaces also lists interfaces
        /// inherited from base types.
        /// </summary>
        public bool CheckInterface(Type t, Type Interface)
        {
            foreach (Type item in t.GetInterfaces())
            {
                if (item == Interface)
                    return true;
            }
            return false;

        }

        /// <summary>
        /// Wraps the base draw in performance-monitor timing.
        /// </summary>
        public override void Draw(SpriteBatch batch)
        {
            Utility.PerformanceMonitor.OpenBreakpoint("ProtoScrren.Draw");
            base.Draw(batch);
            Utility.PerformanceMonitor.CloseBreakpoint("ProtoScrren.Draw");
        }

        /// <summary>
        /// Destroys and removes statics whose runtime type is derived from StaticEntity, and keeps
        /// instances of exactly StaticEntity. It destroys every movable and empties that list.
        /// </summary>
        public void ClearStage()
        {
            for (int i = 0; i < _Statics.Count; i++)
            {
                StaticEntity item = _Statics[i];
                if (item.GetType() != typeof(StaticEntity))
                {
                    item.DestroyAfterUpdate();
                    _Statics.RemoveAt(i);
                    i--;
                }
            }
            foreach (Movable item in _Movables)
            {
                item.DestroyAfterUpdate();
            }
            _Movables.Clear();
        }

        /// <summary>
        /// Does nothing without a player. It clears the stage before resetting the spawner, resets
        /// score, multiplier and combo state, and shows the HUD and GameGui while hiding the end
        /// screen. It then places the start building at (160, 600).
        /// </summary>
        public void Reset()
        {
            if (_Pidgy == null)
                return;
            ClearStage();
            Target.ComboCounter = 0;
            _Pidgy.Reset();
            Score = 0;
            // Multi goes through its setter, so the multiplier text updates whenever the value was
            // above 1.
            Multi = 1;
            _MultiLevel = 1;
            _MultiScore = 0;

            _Spawn.Reset();
            _TotalTime = 0;
            _TotalDistance = 0;

            _MultiPoopOutline.GotoAndStop(0);
            GuiVisible = true;
            this.GetChildByName("GameGui").Visible = true;
            this.GetChildByName("GameEndScreen").Visible = false;
            _IgnoreGamePadDisconnect = false;
            Bullet.Reset();
            _TxtMultiSplash.Visible = false;
            _GameGuiSpalsh.Visible = false;
            StaticEntity.SceneTransActive = false;
            StaticEntity.ActiveScene = "suburb"; 
            // Re-subscribes the achievement popup that EndGame unsubscribed.
            Achievement.AchievmentUnlocet += new AchievmentUnlocetDelegate(Instance_AchievmentUnlocet);
            StaticEntity tmps = _Spawn.CreateObject("obstacle_startbuilding");
            tmps.Position = new Vector2(160, 600);
            _Statics.Add(tmps);
            this.AddChild(tmps);
        }

        /// <summary>
        /// Shows the short text of the unlocked achievement in the popup and plays the unlock
        /// sound; an active player is expected.
        /// </summary>
        void Instance_AchievmentUnlocet(AchievementEnum id, int Step)
        {
            var ach = AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage["achievement"] as Achievement;
            _AchievementPopupText.Text = ach.GetSmallText(id);
            _AchievementPopup.Display();
            AlretraRabbit.Instance.SoundManager.Play("fx_achievement_unlocked");
            
        }

        /// <summary>
        /// Left empty, so bounds passed in by callers have no effect on this screen.
        /// </summary>
        public override void SetBounds(float x, float y, float w, float h)
        {
        }

        /// <summary>
        /// Objects queued here are added as children at the start of the next Update, before
        /// base.Update steps the world.
        /// </summary>
        public Queue<DisplayObject> AddQueue = new Queue<DisplayObject>();
    }
}
