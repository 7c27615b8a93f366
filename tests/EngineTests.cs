/*
 * Exercises the Alretra.Rabbit engine against a real AlretraGame. xUnit builds a new test class,
 * and so a new game, for every test. The constructor runs one frame so the AlretraRabbit singleton
 * and its managers are in place, and Dispose tears the game down afterwards. Most tests drive a
 * manager or element directly, feeding Update a made-up GameTime, and run more frames only where
 * loading, drawing or saving happens inside the game loop. Storage tests point XNA_STORAGE_FOLDER
 * at a fresh temp folder and sign gamers in and out to make the storage save and load.
 */
using System;
using System.IO;
using System.Linq;
using Alretra.Rabbit;
using Alretra.Rabbit.Animation;
using Alretra.Rabbit.Gameplay;
using Alretra.Rabbit.Graphics;
using Alretra.Rabbit.Input;
using Alretra.Rabbit.Plugin;
using Alretra.Rabbit.Utility;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Poopocalypse.Tests
{
    /// <summary>
    /// Nothing in the tests calls Load, so LoadedBy is set only if the engine finds and loads this
    /// plugin while the game starts; the static field keeps the game it was given for the
    /// registration test to compare.
    /// </summary>
    public class TestPlugin : IPlugin
    {
        public static Game LoadedBy;
        public void Load(Game game) { LoadedBy = game; }
        public void Unload() { }
    }

    /// <summary>
    /// A one-line storage item for the player storage tests: Save writes Count and clears
    /// RequreSave, Load parses the first line back, and Reset zeroes Count, so a count of 0 after
    /// sign-out shows the storage reset its items.
    /// </summary>
    class CountItem : IStorageItem
    {
        public int Count;
        public string FileName { get { return "count"; } }
        public bool RequreSave { get; set; }
        /// <summary>
        /// The storage the engine hands in is ignored; the item only needs to be read and written.
        /// </summary>
        public PlayerStorage Storage { set { } }
        public void Load(StreamReader sr) { Count = int.Parse(sr.ReadLine()); }
        public void Save(StreamWriter sw) { RequreSave = false; sw.WriteLine(Count); }
        public void Reset() { Count = 0; }
    }

    public class EngineTests : IDisposable
    {
        readonly AlretraGame _Game;

        public EngineTests()
        {
            _Game = new AlretraGame();
            // One frame runs initialization and content loading, so components and services exist
            // before any test looks at them.
            _Game.RunOneFrame();
        }

        public void Dispose()
        {
            _Game.Dispose();
        }

        /// <summary>
        /// Only the elapsed time is set and the total stays zero, enough for managers stepped by
        /// the time since the last update.
        /// </summary>
        static GameTime Elapsed(double seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void RabbitRegistersItsManagersAndPlugins()
        {
            var rabbit = AlretraRabbit.Instance;
            Assert.Equal("AlretraGame", rabbit.GameName);
            Assert.Contains(rabbit.GraphicsManager, _Game.Components);
            Assert.Contains(rabbit.Input, _Game.Components);
            Assert.Contains(rabbit.PlayerManager, _Game.Components);
            Assert.Contains(rabbit.AnimManager, _Game.Components);
            Assert.NotNull(_Game.Services.GetService(typeof(GraphicsDeviceManager)));
            Assert.NotNull(rabbit.PerfMon);
            Assert.Same(_Game, TestPlugin.LoadedBy);
        }

        [Fact]
        public void ElementsGetWorldTransformAndAreLoadedWhenDrawn()
        {
            // Worked case: the label's local (10, 0) turned a quarter turn is (0, 10), doubled by
            // the parent's scale is (0, 20), and moved by the parent's (100, 50) gives (100, 70).
            var parent = new ScreenElement { LocalPosition = new Vector2(100, 50), LocalRotation = MathHelper.PiOver2, LocalScale = new Vector2(2, 2) };
            parent.LocalAlpha = 128;
            var label = new Lable("Hi") { LocalPosition = new Vector2(10, 0) };
            label.LocalAlpha = 200;
            parent.Add(label);
            AlretraRabbit.Instance.GraphicsManager.Root.Add(parent);

            Assert.Equal(100, label.WorldPosition.X, 3);
            Assert.Equal(70, label.WorldPosition.Y, 3);
            Assert.Equal(MathHelper.PiOver2, label.WorldRotation, 5);
            Assert.Equal(new Vector2(2, 2), label.WorldScale);
            // Alpha is expected to drop by the parent's transparency: 200 - (255 - 128) = 73.
            Assert.Equal(200 - (255 - 128), label.WorldColor.A);

            // Content is loaded lazily, so only the frame's draw pass under the graphics manager's
            // root loads the label.
            Assert.False(label.ContentLoaded);
            _Game.RunOneFrame();
            Assert.True(label.ContentLoaded);
        }

        [Fact]
        public void InsertedAndReplacedChildrenChangeParentAndWorld()
        {
            var left = new ScreenElement { LocalPosition = new Vector2(10, 0) };
            var right = new ScreenElement { LocalPosition = new Vector2(50, 0) };
            var child = new ScreenElement();
            var leaf = new ScreenElement();
            child.Add(leaf);
            Assert.Equal(0, leaf.WorldPosition.X);
            left.Add(child);
            Assert.Equal(10, leaf.WorldPosition.X);

            // Inserting an element that already has a parent must take it out of the old one, and
            // the leaf's world position must follow the new chain: 0 alone, 10 under left, 50
            // under right.
            right.Insert(0, child);
            Assert.Same(right, child.Parent);
            Assert.Empty(left);
            Assert.Equal(50, leaf.WorldPosition.X);

            var other = new ScreenElement();
            left.Add(other);
            // Replacing through the indexer detaches the old child, leaving its Parent null, and
            // takes the new one out of left.
            right[0] = other;
            Assert.Null(child.Parent);
            Assert.Empty(left);
            Assert.Equal(50, other.WorldPosition.X);
        }

        [Fact]
        public void RectangleIsCenteredOnThePoint()
        {
            // Only the size is kept and centred on the point: 50 - 20/2 = 40 and 50 - 10/2 = 45;
            // the rectangle's own position (100, 100) is dropped.
            Assert.Equal(new Rectangle(40, 45, 20, 10), new Rectangle(100, 100, 20, 10).CenterRectangle(50, 50));
        }

        [Fact]
        public void DrawOrderSortsChildren()
        {
            var root = new ScreenElement();
            var late = new ScreenElement { DrawOrder = 2 };
            var early = new ScreenElement { DrawOrder = 1 };
            root.Add(late);
            root.Add(early);
            // Order is asserted only after a draw, so it is drawing that sorts the children by
            // DrawOrder; early was added second yet ends first.
            root.CallDraw(AlretraRabbit.Instance.GraphicsManager);
            Assert.Same(early, root[0]);
        }

        [Fact]
        public void AnimationsLoopBounceAndStopOnEnd()
        {
            var manager = AlretraRabbit.Instance.AnimManager;
            var once = new AnimationBase(1f);
            var loop = new AnimationBase(1f) { IsLooped = true, Bounce = true };
            bool stopped = false;
            once.OnStop += (s, e) => stopped = true;
            once.Play();
            loop.Play();

            // Worked timeline for one-second clips: after 0.75 s both are at 0.75. Another 0.5 s
            // takes them to 1.25: the plain clip stops, clamped at 1, and raises OnStop. The
            // bouncing loop turns back, ending at 1 - 0.25 = 0.75 and running in reverse.
            manager.Update(Elapsed(0.75));
            Assert.Equal(0.75f, once.CurrentTime, 3);
            manager.Update(Elapsed(0.5));
            Assert.False(once.Active);
            Assert.True(stopped);
            Assert.Equal(1f, once.CurrentTime);
            Assert.True(loop.Active);
            Assert.True(loop.IsReverse);
            Assert.Equal(0.75f, loop.CurrentTime, 3);

            // Running backward, one more second passes the start, so with StopOnEnd the loop must
            // stop instead of bouncing again.
            loop.StopOnEnd = true;
            manager.Update(Elapsed(1.0));
            Assert.False(loop.Active);
        }

        [Fact]
        public void ElementAnimatorChangesItsElement()
        {
            var sprite = new Alretra.Rabbit.Graphics.Sprite();
            var stamp = new StampAnimation(1f) { Element = sprite, PlaySound = false };
            stamp.Play();
            // Play already applies the starting scale of 4; halfway through the one-second stamp
            // the scale is 2.5, the midpoint of a straight line from 4 to 1.
            Assert.Equal(new Vector2(4, 4), sprite.LocalScale);
            AlretraRabbit.Instance.AnimManager.Update(Elapsed(0.5));
            Assert.Equal(new Vector2(2.5f, 2.5f), sprite.LocalScale);
        }

        [Fact]
        public void KeyboardHitPressedAndReleased()
        {
            var key = AlretraRabbit.Instance.Input.Key;
            // TestInput is static, so the finally releases Space even when an assertion fails and
            // no later test starts with the key held.
            TestInput.Down(Keys.Space);
            try
            {
                // Each Update takes a new snapshot: the first one after the press sees a hit, the
                // second sees the key only held, so it is no longer a hit and not yet released.
                key.Update();
                Assert.True(key.IsHit(Keys.Space));
                Assert.True(key.IsPressed(Keys.Space, BufferMode.Unbuffered));
                key.Update();
                Assert.False(key.IsHit(Keys.Space));
                Assert.False(key.IsReleased(Keys.Space, PlayerIndex.One));
            }
            finally
            {
                TestInput.Up(Keys.Space);
            }
            // Release mirrors the press: reported on the first Update after the key goes up and
            // gone on the next.
            key.Update();
            Assert.False(key.IsPressed(Keys.Space));
            Assert.True(key.IsReleased(Keys.Space, PlayerIndex.One));
            key.Update();
            Assert.False(key.IsReleased(Keys.Space, PlayerIndex.One));
        }

        [Fact]
        public void PadWithoutControllerIsNotConnected()
        {
            var pad = AlretraRabbit.Instance.Input.Pad;
            // The test machine has no controller, so every query must fall back to not connected,
            // not hit and a zero stick.
            Assert.False(pad.IsConnected(PlayerIndex.One));
            Assert.False(pad.IsHit(Buttons.A));
            Assert.Equal(Vector2.Zero, pad.GetLeftThumbDir());
        }

        [Fact]
        public void ActivePlayerIsSetAndClearedWithEvent()
        {
            var players = AlretraRabbit.Instance.PlayerManager;
            Assert.Equal(4, players.ListPlayers().Count());
            GamePadPlayer changed = null;
            int fired = 0;
            players.ActivePlayerChanged += p => { changed = p; fired++; };
            players.SetActivePlayer(PlayerIndex.Two);
            // Setting the same player twice raises the event once; the clear raises it again,
            // which is why exactly 2 events are expected.
            players.SetActivePlayer(PlayerIndex.Two);
            Assert.Same(players[PlayerIndex.Two], players.ActivePlayer);
            Assert.Same(players.ActivePlayer, changed);
            players.ClearActivePlayer();
            Assert.Null(players.ActivePlayer);
            Assert.Equal(2, fired);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PlayerStorageSavesAndLoadsOnlyForLivePlayers(bool live)
        {
            // Each run gets its own folder, so a file left by the other theory case cannot make
            // File.Exists pass.
            string folder = Path.Combine(Path.GetTempPath(), "rabbit-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XNA_STORAGE_FOLDER", folder);
            var player = AlretraRabbit.Instance.PlayerManager[PlayerIndex.Three];
            var item = new CountItem();
            player.Storage.RegisterStorageItem(item);

            var gamer = SignedInGamer.SignIn(PlayerIndex.Three, "Tester", live);
            Assert.Same(gamer, player.Gamer);
            player.Storage.RequestReady();
            item.Count = 7;
            item.RequreSave = true;
            // The save happens during a frame, and the file lands under player index, game name
            // and item file name, but only for a Live account (live true); a local-only gamer gets
            // no file.
            _Game.RunOneFrame();
            Assert.Equal(live, File.Exists(Path.Combine(folder, "Three", "AlretraGame", "count")));

            // Signing out resets every registered item, so Count drops to 0; signing back in and
            // asking for storage reloads 7 only where a file was written.
            gamer.SignOut();
            Assert.Equal(0, item.Count);
            SignedInGamer.SignIn(PlayerIndex.Three, "Tester", live);
            player.Storage.RequestReady();
            Assert.Equal(live ? 7 : 0, item.Count);
        }

        [Fact]
        public void PlayerStorageOpensAgainAfterAFailedOpen()
        {
            string folder = Path.Combine(Path.GetTempPath(), "rabbit-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            // Using an existing file as the storage folder makes opening storage under it fail, so
            // Ready stays false.
            string blocked = Path.Combine(folder, "file");
            File.WriteAllText(blocked, "");
            Environment.SetEnvironmentVariable("XNA_STORAGE_FOLDER", blocked);
            var player = AlretraRabbit.Instance.PlayerManager[PlayerIndex.Four];
            player.Storage.RegisterStorageItem(new CountItem());
            SignedInGamer.SignIn(PlayerIndex.Four, "Tester", true);
            player.Storage.RequestReady();
            Assert.False(player.Storage.Ready);

            // With a usable folder, a second request must succeed, so a failed open must not leave
            // the storage stuck.
            Environment.SetEnvironmentVariable("XNA_STORAGE_FOLDER", folder);
            player.Storage.RequestReady();
            Assert.True(player.Storage.Ready);
        }

        [Fact]
        public void ObjectCacheHandsOutFreeSlotsInTurn()
        {
            // Three slots filled in order o0, o1, o2. The asserted hand-out order 1, 2, 0 starts
            // after slot 0 and wraps. A freed slot (here 2) is handed out next, still holding its
            // element.
            var cache = new ObjectCache<string>(3);
            for (int i = 0; i < 3; i++) cache.Push("o" + i, i);
            int a = cache.GetNext(), b = cache.GetNext(), c = cache.GetNext();
            Assert.Equal(new[] { 1, 2, 0 }, new[] { a, b, c });
            cache.Free(b);
            Assert.Equal(b, cache.GetNext());
            Assert.Equal("o2", cache.GetElement(b));
        }

        class ListLogger : ILogger
        {
            public string Last;
            public void WriteLine(string Text) { Last = Text; }
        }

        [Fact]
        public void LogManagerWritesToRegisteredLoggers()
        {
            var logger = new ListLogger();
            LogManager.RegisterLogger(logger);
            LogManager.WriteLine("hello");
            // After unregistering, "bye" must not reach the logger, so Last keeps "hello".
            LogManager.UnRegisterLogger(logger);
            LogManager.WriteLine("bye");
            Assert.Equal("hello", logger.Last);
        }
    }
}
