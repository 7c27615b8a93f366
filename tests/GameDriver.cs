/*
 * Drives the full PidgypoopGame as a player would. The constructor picks trial or full mode and a
 * storage folder, then runs one frame. Run steps frames in real time. Press holds and releases
 * keys through TestInput. WaitForStage runs until the V2D stage is active. Screen returns the
 * stage's current screen as the type a test expects, or null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Alretra.Pidgypoop;
using DDW.V2D;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Poopocalypse.Tests
{
    /// <summary>Runs the real game frame by frame, with keys held as a player would.</summary>
    class GameDriver : IDisposable
    {
        public readonly PidgypoopGame Game;
        /// <summary>
        /// A fresh temp folder per driver unless one is passed in; passing the same folder to a
        /// later driver lets it see what an earlier game saved.
        /// </summary>
        public readonly string StorageFolder = Path.Combine(Path.GetTempPath(), "pidgy-" + Guid.NewGuid());

        public GameDriver(bool fullVersion = false, string storageFolder = null)
        {
            if (storageFolder != null) StorageFolder = storageFolder;
            Guide.SimulateTrialMode = !fullVersion;
            Environment.SetEnvironmentVariable("XNA_STORAGE_FOLDER", StorageFolder);
            Game = new PidgypoopGame();
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
            // Trial mode is set back on, so a later driver or test that does not ask for the full
            // version runs in trial.
            Guide.SimulateTrialMode = true;
        }

        /// <summary>
        /// Wall-clock time, not a frame count, decides the length, since the game's timers follow
        /// real time. The 10 ms sleep keeps frames apart, and the do-while runs at least one frame
        /// even for 0 seconds.
        /// </summary>
        public void Run(double seconds)
        {
            var clock = Stopwatch.StartNew();
            do
            {
                Thread.Sleep(10);
                Game.RunOneFrame();
            } while (clock.Elapsed.TotalSeconds < seconds);
        }

        public void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                TestInput.Down(key);
                // The key is held for 0.05 s so at least one update sees it down, then 0.2 s pass
                // before the next key so the release is seen too.
                Run(0.05);
                TestInput.Up(key);
                Run(0.2);
            }
        }

        /// <summary>Runs until the stage is live (the intro video is over)</summary>
        public void WaitForStage()
        {
            var clock = Stopwatch.StartNew();
            // After 10 s the wait gives up without throwing, so a test must check the stage
            // itself; the extra 0.2 s lets the first live frames run.
            while (!V2DGame.stage.isActive && clock.Elapsed.TotalSeconds < 10)
                Run(0.05);
            Run(0.2);
        }

        public T Screen<T>() where T : class
        {
            return V2DGame.stage.GetCurrentScreen() as T;
        }
    }
}
