/*
 * Starts a real game from the menu through GameDriver and checks flight, pooping, damage, pickups,
 * pausing, death and saving. StartGame brings each test to a running, unpaused ProtoScreen. Spawn
 * places objects by symbol name straight into it, and Hold keeps a key down in the keyboard state
 * for a span of game time. Score, multiplier and achievements are read from the game screen and
 * the active player's storage, which the game updates as it runs.
 */
using System;
using System.IO;
using Alretra.Pidgypoop;
using Alretra.Pidgypoop.Entitys;
using Alretra.Pidgypoop.Gui;
using Alretra.Rabbit;
using DDW.Display;
using DDW.V2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using V2DRuntime.Components;
using Xunit;

namespace Poopocalypse.Tests
{
    public class PlayTests
    {
        /// <summary>Starts a game from the menu, skips the intro and resumes from the pause a lost pad brings up</summary>
        static ProtoScreen StartGame(GameDriver d)
        {
            // Enter on the first entry starts the game, and the stage is inactive during its
            // intro. Another 0.2 s lets the background finish loading before Enter skips the
            // intro.
            d.WaitForStage();
            d.Press(Keys.Enter);
            d.Run(0.4);
            var game = d.Screen<ProtoScreen>();
            Assert.NotNull(game);
            Assert.False(V2DGame.stage.isActive);
            d.Run(0.2);
            Assert.True(game.BackGroundLoadComplite);
            d.Press(Keys.Enter);
            d.WaitForStage();
            Assert.True(game.GetChildByName("pause_menu").Visible);
            d.Press(Keys.Enter);
            d.Run(0.4);
            Assert.False(game.GetChildByName("pause_menu").Visible);
            return game;
        }

        static T Spawn<T>(ProtoScreen game, string name, Vector2 position) where T : DisplayObject
        {
            // The entity is built from a null first argument and a copy of the named symbol
            // definition. Its position is set after AddChild.
            var obj = (T)Activator.CreateInstance(typeof(T), null, SymbolImport.FindDefinition(name).Copy(name));
            game.AddChild(obj);
            obj.Position = position;
            return obj;
        }

        static void Hold(GameDriver d, Keys key, double seconds)
        {
            // The key is released in finally, so a failing Run does not leave it held in the
            // static keyboard state for later tests.
            TestInput.Down(key);
            try { d.Run(seconds); }
            finally { TestInput.Up(key); }
        }

        [Fact]
        public void TrialGameFliesPoopsScoresAndEndsWithTheBuyScreen()
        {
            using (var d = new GameDriver())
            {
                var game = StartGame(d);
                Pidgy pidgy = game.Pidgy;
                var distance = (TextBox)game.GetChildByName("txt_LandmarkDistance");
                string startDistance = distance.Text;

                // Holding Space briefly must spend some boost, dropping the charge below 3.
                Hold(d, Keys.Space, 0.2);
                Assert.True(pidgy.BoostCharge < 3f);

                // The car sits below Pidgy, who is moved to height 200, so poop held for 1.2 s
                // must damage it, add score and change the landmark distance text.
                var car = Spawn<Target>(game, "target_richcar", new Vector2(450, 600));
                pidgy.Position = new Vector2(pidgy.Position.X, 200);
                Hold(d, Keys.LeftControl, 1.2);
                Assert.True(car.Hp < car.MaxHp);
                Assert.True(game.Score > 0);
                Assert.NotEqual(startDistance, distance.Text);

                // With Hp 2, a heart placed at Pidgy's own position must be picked up within a
                // tenth of a second and restore full Hp.
                pidgy.Hp = 2;
                pidgy.Position = new Vector2(pidgy.Position.X, 400);
                var heart = Spawn<HpPickUp>(game, "pickup_hp", new Vector2(pidgy.Position.X, 400));
                d.Run(0.1);
                Assert.Equal(pidgy.MaxHp, pidgy.Hp);

                // A brief R opens the pause menu, and Enter resumes.
                Hold(d, Keys.R, 0.05);
                Assert.True(game.GetChildByName("pause_menu").Visible);
                d.Press(Keys.Enter);
                d.Run(0.4);

                // The end screen needs time to appear after death; in trial mode the buy screen
                // shows with it.
                pidgy.ChangeHp(-pidgy.MaxHp);
                d.Run(2.5);
                Assert.False(pidgy.IsAlive);
                Assert.True(game.GetChildByName("GameEndScreen").Visible);
                Assert.True(ProtoScreen.BuyGameScreen.Visible);
            }
        }

        [Fact]
        public void PoopDamagesAndKillsTargetsScoringWithTheMultiplier()
        {
            using (var d = new GameDriver())
            {
                var game = StartGame(d);
                var punk = Spawn<Target>(game, "target_punk", new Vector2(900, 600));
                // With power 1 and multi 2, the first hit must score 100, leave Hp 5 and show
                // frame 1. The killing hit must raise the score to 400 and the multiplier from 2
                // to 8, show death frame 4 and count one kill and one punk.
                var poop = Poop.BasePoop.Create<Poop>();
                poop.Power = 1f;
                game.Score = 0;
                game.Multi = 2;

                punk.Collision(poop, EntityType.Poop);
                Assert.Equal(100f, game.Score);
                Assert.Equal(5f, punk.Hp);
                Assert.Equal(1u, punk.CurChildFrame);

                punk.Collision(poop, EntityType.Poop);
                Assert.True(punk.Death);
                Assert.Equal(4u, punk.CurChildFrame);
                Assert.Equal(400f, game.Score);
                Assert.Equal(8f, game.Multi);
                var ach = (Achievement)AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage["achievement"];
                Assert.Equal(1, ach.QueryValue(AchievementEnum.Kills));
                Assert.Equal(1, ach.QueryValue(AchievementEnum.Punks));

                // Hitting a dead target again adds no score.
                punk.Collision(poop, EntityType.Poop);
                Assert.Equal(400f, game.Score);

                // A Target built directly takes its name from the copied definition.
                var plain = new Target(null, SymbolImport.FindDefinition("target_punk").Copy("target"));
                Assert.Equal("target", plain.Name);
            }
        }

        [Fact]
        public void SoldierFiresAMissileThatHurtsPidgy()
        {
            using (var d = new GameDriver())
            {
                var game = StartGame(d);
                Pidgy pidgy = game.Pidgy;
                // Pidgy is held at height 450 for at most 40 steps of 0.05 s, 2 s in all. The loop
                // stops as soon as the soldier's missile has hurt it.
                Spawn<Enemy>(game, "enemy_soldier_1", new Vector2(700, 600));
                for (int i = 0; i < 40 && pidgy.Hp == pidgy.MaxHp; i++)
                {
                    pidgy.Position = new Vector2(pidgy.Position.X, 450);
                    d.Run(0.05);
                }
                Assert.True(pidgy.Hp < pidgy.MaxHp);

                // Pause, then Up and Enter, leaves to the menu, which must be live on frame 1
                // after its intro.
                Hold(d, Keys.R, 0.05);
                d.Press(Keys.Up, Keys.Enter);
                d.Run(0.4);
                Assert.NotNull(d.Screen<MenuScreen>());
                d.WaitForStage();
                Assert.True(V2DGame.stage.isActive);
                Assert.Equal(1u, d.Screen<MenuScreen>().CurChildFrame);

                // Achievements earned after leaving the game must not show the old game screen's
                // popup.
                AlretraRabbit.Instance.PlayerManager.SetActivePlayer(PlayerIndex.One);
                var ach = (Achievement)AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage["achievement"];
                ach.Add(AchievementEnum.Kills, 5);
                Assert.False(game.GetChildByName("achievementpopup").Visible);
            }
        }

        [Fact]
        public void FullVersionKeepsTheHighscoreAndALivePlayersAchievements()
        {
            string folder;
            // The message about unshared highscores goes only to the console, so output is
            // captured for the whole test and checked after the writer is restored.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                using (var d = new GameDriver(fullVersion: true))
                {
                    folder = d.StorageFolder;
                    // A signed-in player named "Flyer" lets the score be queried by that name and
                    // the achievements be saved in the player's folder.
                    SignedInGamer.SignIn(PlayerIndex.One, "Flyer", true);
                    var game = StartGame(d);
                    var ach = (Achievement)AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage["achievement"];
                    ach.Add(AchievementEnum.Kills, 3);
                    // Adding 500 points must leave the multiplier at 2.
                    game.AddScore(500, Vector2.Zero);
                    Assert.Equal(2, game.Multi);
                    game.Pidgy.ChangeHp(-game.Pidgy.MaxHp);
                    d.Run(2.5);
                    var end = (GameEndScreen)game.GetChildByName("GameEndScreen");
                    Assert.True(end.Visible);
                    Assert.False(ProtoScreen.BuyGameScreen.Visible);
                    // In the full version no buy screen appears, and the only stored score is
                    // placed first.
                    Assert.Equal(1, end.Place);
                    Assert.Single(Highscores2.Storage.Instance.QueryHighscores("Flyer", null, null, null, 50));
                    Assert.True(File.Exists(Path.Combine(folder, "One", "Poopocalypse", "achievement")));
                }
                // A second driver on the same storage folder reloads what the first one saved.
                // RequestReady readies the player's storage before the achievements are read; the
                // kill count, the single death and the 500 highscore must all survive.
                using (var d = new GameDriver(fullVersion: true, storageFolder: folder))
                {
                    SignedInGamer.SignIn(PlayerIndex.One, "Flyer", true);
                    d.Run(0.1);
                    AlretraRabbit.Instance.PlayerManager[PlayerIndex.One].Storage.RequestReady();
                    var ach = (Achievement)AlretraRabbit.Instance.PlayerManager[PlayerIndex.One].Storage["achievement"];
                    Assert.Equal(3, ach.QueryValue(AchievementEnum.Kills));
                    Assert.Equal(1, ach.QueryValue(AchievementEnum.Death));
                    Assert.Equal(500, Highscores2.Storage.Instance.QueryHighscores(null, null, null, null, 50)[0].Score);
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("highscores are not shared", output.ToString());
        }
    }
}
