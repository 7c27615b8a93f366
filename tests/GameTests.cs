/*
 * Drives the whole game through a GameDriver: each test waits for the stage to go live after the
 * intro, feeds key presses, advances time with Run and then checks the MenuScreen's current child
 * frame or its named children. A menu choice switches child frames after a short transition, so
 * tests run 0.4 s before checking the new frame. Some tests seed shared singletons,
 * Highscores2.Storage and the active player's achievement storage, with data the menu then shows.
 */
using System;
using System.IO;
using System.Linq;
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
    public class MenuTests
    {
        /// <summary>
        /// Looks up a menu button by its instance name; the cast throws if that child is of another
        /// type.
        /// </summary>
        static MenuButton Button(MenuScreen menu, string name)
        {
            return (MenuButton)menu.GetChildByName(name);
        }

        [Fact]
        public void MenuIsLiveAfterIntroAndQuitExits()
        {
            using (var d = new GameDriver())
            {
                // The stage stays inactive while the intro plays, so input reaches the menu only
                // after WaitForStage.
                Assert.False(V2DGame.stage.isActive);
                d.WaitForStage();
                var menu = d.Screen<MenuScreen>();
                Assert.Equal(1u, menu.CurChildFrame);
                bool exiting = false;
                d.Game.Exiting += (s, e) => exiting = true;
                // Up from the first entry wraps round to quit, and the screen moves to frame 4; a
                // second Enter there must raise Game.Exiting.
                d.Press(Keys.Up, Keys.Enter);
                d.Run(0.4);
                Assert.Equal(4u, menu.CurChildFrame);
                d.Press(Keys.Enter);
                Assert.True(exiting);
            }
        }

        [Fact]
        public void NavigationWrapsAndSkipsDisabledBuy()
        {
            using (var d = new GameDriver(fullVersion: true))
            {
                d.WaitForStage();
                var menu = d.Screen<MenuScreen>();
                // In the full version the buy entry is disabled, so three Down presses skip it and
                // land on manual instead of photo, and two more wrap back to start.
                Assert.True(Button(menu, "mbtn_buy").ButtonDisabled);
                d.Press(Keys.Down, Keys.Down, Keys.Down);
                Assert.True(Button(menu, "mbtn_manual").IsSelected);
                Assert.False(Button(menu, "mbtn_photo").IsSelected);
                d.Press(Keys.Down, Keys.Down);
                Assert.True(Button(menu, "mbtn_start").IsSelected);
                d.Press(Keys.Up);
                Assert.True(Button(menu, "mbtn_quit").IsSelected);
            }
        }

        [Fact]
        public void HighscoresListTheStoredScores()
        {
            using (var d = new GameDriver(fullVersion: true))
            {
                d.WaitForStage();
                // Twelve scores from 100 to 1200, more than the ten lines the list shows at once,
                // so scrolling can be checked.
                for (int i = 1; i <= 12; i++)
                {
                    var h = new Highscores2.Highscore(PlayerIndex.One, i * 100) { Statistic = 10000, Note = "2" };
                    Highscores2.Storage.Instance.AddHighscore(h, false);
                }
                var menu = d.Screen<MenuScreen>();
                d.Press(Keys.Down, Keys.Enter);
                d.Run(0.4);
                Assert.Equal(3u, menu.CurChildFrame);
                var list = (HighScore)menu.GetChildByName("highscore");
                var lines = new System.Collections.Generic.List<HighScoreLine>();
                foreach (DisplayObject o in list)
                    if (o is HighScoreLine) lines.Add((HighScoreLine)o);
                Assert.Equal(12, lines.Count);
                // Lines run highest score first. The comma is swapped for a dot so the distance
                // check passes whatever decimal separator the culture uses.
                Assert.Equal("1200", ((TextBox)lines[0].GetChildByName("txt_score")).Text);
                Assert.Equal("0.6 km", ((TextBox)lines[0].GetChildByName("txt_distance")).Text.Replace(",", "."));
                Assert.Equal(10, lines.Count(l => l.Visible));
                // One Down scrolls the window by a line, hiding the top line and showing the
                // eleventh; two Up presses bring the top line back.
                d.Press(Keys.Down);
                Assert.False(lines[0].Visible);
                Assert.True(lines[10].Visible);
                d.Press(Keys.Up, Keys.Up);
                Assert.True(lines[0].Visible);
            }
        }

        [Fact]
        public void AchievementsShowTheActivePlayersRecord()
        {
            using (var d = new GameDriver())
            {
                d.WaitForStage();
                var menu = d.Screen<MenuScreen>();
                d.Press(Keys.Down, Keys.Down, Keys.Enter);
                d.Run(0.4);
                Assert.Equal(2u, menu.CurChildFrame);
                var ach = (Achievement)AlretraRabbit.Instance.PlayerManager.ActivePlayer.Storage["achievement"];
                // Thirty kills against a goal of 100 must show as "30 / 100" with a progress of 2.
                // The text is read only after Run, giving the GUI a frame to refresh.
                for (int i = 0; i < 30; i++) ach.Add(AchievementEnum.Kills, 1);
                ach.Add(AchievementEnum.Distance, 20000);
                d.Run(0.1);
                var slide = (DisplayObjectContainer)menu.GetChildByName("achievementslide");
                Func<string, AchivmentGui> panel = n => (AchivmentGui)slide.GetChildByName("achivment_" + n);
                Assert.Equal("Mass Defecation \n30 / 100", ((TextBox)panel("Kills").GetChildByName("txt_todo")).Text);
                Assert.Equal(2, panel("Kills").Progress);
                Assert.Equal("Aviator \n1.2 km / 12.0 km", ((TextBox)panel("Distance").GetChildByName("txt_todo")).Text.Replace(",", "."));
                // A landmark panel reads "Locked !" until its achievement is reached, then shows
                // its own text.
                Assert.Equal("Locked !", ((TextBox)panel("Eiffelturm").GetChildByName("txt_todo")).Text);
                ach.Add(AchievementEnum.Eiffelturm, 1);
                d.Run(0.1);
                Assert.Equal("Merde!", ((TextBox)panel("Eiffelturm").GetChildByName("txt_todo")).Text);
                // Right slides the achievement strip one page, 1280 units to the left, once its
                // half-second move ends.
                d.Press(Keys.Right);
                d.Run(0.5);
                Assert.Equal(-1280f, slide.Position.X);
            }
        }

        [Fact]
        public void ManualPagesWithLeftAndRight()
        {
            using (var d = new GameDriver())
            {
                d.WaitForStage();
                var menu = d.Screen<MenuScreen>();
                d.Press(Keys.Up, Keys.Up, Keys.Enter);
                d.Run(0.4);
                Assert.Equal(6u, menu.CurChildFrame);
                var manual = (SideScrallScreen)menu.GetChildByName("manual");
                // Three Right presses end at -2560, two page widths, and one Left moves back a
                // single width.
                d.Press(Keys.Right, Keys.Right, Keys.Right);
                d.Run(0.5);
                Assert.Equal(-2560f, manual.Position.X);
                d.Press(Keys.Left);
                d.Run(0.5);
                Assert.Equal(-1280f, manual.Position.X);
            }
        }

        [Fact]
        public void BuyIsRefusedToAPlayerNotAllowedToBuy()
        {
            using (var d = new GameDriver())
            {
                d.WaitForStage();
                // The refusal is reported only on Console.Out, so output is captured and the old
                // writer is restored in finally even if a step throws, keeping the console intact
                // for later tests.
                var output = new StringWriter();
                var console = Console.Out;
                Console.SetOut(output);
                try
                {
                    // Without the full version buy is enabled, so three Down presses reach it; the
                    // game must stay in trial mode afterwards.
                    d.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                    d.Run(0.4);
                }
                finally
                {
                    Console.SetOut(console);
                }
                Assert.Contains("Not allowed to buy", output.ToString());
                Assert.True(Guide.IsTrialMode);
            }
        }
    }
}
