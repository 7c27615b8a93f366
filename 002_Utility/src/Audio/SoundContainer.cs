/*
 * Holds at most one cue from the sound manager. Each Play stops the cue it holds before starting
 * the new one, and setting Enabled to false stops that cue and blocks later plays.
 */
using Microsoft.Xna.Framework.Audio;

namespace Alretra.Rabbit.Audio
{
    public class SoundContainer
    {
        private Cue _Sound;
        private bool _Enabled = true;
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                // Setting the same value returns early, so Stop is not called again.
                if (_Enabled == value)
                    return;

                _Enabled = value;
                if (!_Enabled)
                    Stop();
            }
        }
        public void Play(string Name)
        {
            if (!Enabled)
                return;

            Stop();
            _Sound = AlretraRabbit.Instance.SoundManager.Play(Name, true);
        }

        public void Stop()
        {
            if (_Sound == null)
                return;

            if (_Sound.IsPlaying)
                _Sound.Stop(AudioStopOptions.AsAuthored);

            // The reference is cleared even when the cue had already ended, so a second Stop does
            // nothing.
            _Sound = null;

        }
    }
}
