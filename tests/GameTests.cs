using System;
using System.IO;
using Alretra.Pidgypoop;
using Alretra.Rabbit;
using Microsoft.Xna.Framework;
using Xunit;

namespace Poopocalypse.Tests
{
    public class GameTests : IDisposable
    {
        readonly PidgypoopGame _Game;

        public GameTests()
        {
            Environment.SetEnvironmentVariable("XNA_STORAGE_FOLDER", Path.Combine(Path.GetTempPath(), "pidgy-" + Guid.NewGuid()));
            _Game = new PidgypoopGame();
        }

        public void Dispose()
        {
            _Game.Dispose();
        }

        [Fact]
        public void GameIsConstructedWithItsEngine()
        {
            Assert.Same(_Game, AlretraRabbit.Instance.Game);
            Assert.NotNull(Highscores2.Storage.Instance);
            Assert.Equal(1280, ((GraphicsDeviceManager)_Game.Services.GetService(typeof(GraphicsDeviceManager))).PreferredBackBufferWidth);
        }
    }
}
