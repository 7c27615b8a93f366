// Stand-in for Microsoft.Xna.Framework.Media.Video and VideoPlayer: MonoGame DesktopGL has the types but
// they throw "not implemented on this platform". This file is compiled into the game's assembly, so its
// types shadow MonoGame's (warning CS0436). A video "plays" for its length and shows a blank texture; its
// placeholder content (.xnb) names VideoReader below as its reader and holds the length in seconds.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        public TimeSpan Duration { get; internal set; }
        internal Texture2D Frame;
    }

    public class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            var device = ((IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            var video = new Video { Duration = TimeSpan.FromSeconds(input.ReadSingle()), Frame = new Texture2D(device, 1, 1) };
            video.Frame.SetData(new[] { Color.Black });
            return video;
        }
    }

    public sealed class VideoPlayer
    {
        private Video _Video;
        private readonly Stopwatch _Clock = new Stopwatch();
        private bool _Stopped = true;

        public MediaState State
        {
            get
            {
                if (_Stopped) return MediaState.Stopped;
                if (_Clock.Elapsed >= _Video.Duration) Stop();
                return _Stopped ? MediaState.Stopped : MediaState.Playing;
            }
        }

        public void Play(Video video)
        {
            _Video = video;
            _Stopped = false;
            _Clock.Restart();
        }

        public void Stop()
        {
            _Stopped = true;
            _Clock.Stop();
        }

        public Texture2D GetTexture()
        {
            return _Video.Frame;
        }
    }
}
