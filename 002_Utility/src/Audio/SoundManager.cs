using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Alretra.Rabbit
{
    /// <summary>
    /// Plays the sounds and the music of the XACT project loaded with LoadSounds
    /// </summary>
    public class SoundManager : GameComponent
    {
        private AudioEngine _Engine;
        private WaveBank _WaveBank;
        private SoundBank _SoundBank;
        private Dictionary<string, Cue> _Playing = new Dictionary<string, Cue>();
        private Dictionary<string, Cue> _PreloadedMusic = new Dictionary<string, Cue>();
        private Cue _Music;

        public SoundManager(Game game)
            : base(game)
        {
            game.Components.Add(this);
        }

        /// <summary>
        /// Loads the XACT project path (path.xgs, path.xwb, path.xsb); without it nothing plays
        /// </summary>
        public void LoadSounds(string path)
        {
            if (!File.Exists(path + ".xgs")) { return; }
            _Engine = new AudioEngine(path + ".xgs");
            _WaveBank = new WaveBank(_Engine, path + ".xwb");
            _SoundBank = new SoundBank(_Engine, path + ".xsb");
        }

        /// <summary>
        /// Plays a sound unless it is playing already
        /// </summary>
        public Cue Play(string name)
        {
            return Play(name, false);
        }

        /// <summary>
        /// Plays a sound; newInstance starts it even if it is playing already
        /// </summary>
        /// <returns>The playing cue, null when no sounds are loaded</returns>
        public Cue Play(string name, bool newInstance)
        {
            if (_SoundBank == null) { return null; }
            Cue cue;
            if (!newInstance && _Playing.TryGetValue(name, out cue) && cue.IsPlaying)
            {
                return cue;
            }
            cue = _SoundBank.GetCue(name);
            cue.Play();
            _Playing[name] = cue;
            return cue;
        }

        /// <summary>
        /// Prepares the music cue, so PlayMusic can start it at once
        /// </summary>
        public void PreloadMusic(string name)
        {
            if (_SoundBank == null || _PreloadedMusic.ContainsKey(name)) { return; }
            _PreloadedMusic.Add(name, _SoundBank.GetCue(name));
        }

        public void PlayMusic(string name)
        {
            StopMusic();
            if (_SoundBank == null) { return; }
            PreloadMusic(name);
            _Music = _PreloadedMusic[name];
            _PreloadedMusic.Remove(name);
            _Music.Play();
        }

        public void StopMusic()
        {
            if (_Music == null) { return; }
            _Music.Stop(AudioStopOptions.AsAuthored);
            _Music = null;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (_Engine != null)
            {
                _Engine.Update();
            }
        }
    }
}
