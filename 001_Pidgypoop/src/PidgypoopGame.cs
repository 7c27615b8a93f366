using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using DDW.Display;
using DDW.V2D;
using Alretra.Rabbit;
using Alretra.Rabbit.Gameplay;
using Alretra.Rabbit.Utility;
using Alretra.Pidgypoop.Entitys;
using Highscores2;

namespace Alretra.Pidgypoop
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class PidgypoopGame : V2DGame
	{
		private AlretraRabbit _Rabbit;
		private GamerServicesComponent _GameServicesComponent;
		private bool _HigScoreSyncActive;
		public static PidgypoopGame PidgyInstance;

		#region Video Rendering Member

		private Video _MenuIntro;
		private Video _GameIntro;
		private VideoPlayer _VideoPlayer;
		private Rectangle _VideoDest;
		private bool _StartIntro;
		private Cue _musIntro;
		private StringBuilder _LoadingText = new StringBuilder();

		#endregion

		private ScreenEnum _CurrentScreen;
		private SpriteFont _MainFont;

		public PidgypoopGame()
		{
			PidgyInstance = this;
			_Rabbit = new AlretraRabbit (this, graphics, "Poopocalypse");
			_Rabbit.PlayerManager [PlayerIndex.One].Storage.RegisterStorageItem(new Achievement());
			_Rabbit.PlayerManager [PlayerIndex.Two].Storage.RegisterStorageItem(new Achievement());
			_Rabbit.PlayerManager [PlayerIndex.Three].Storage.RegisterStorageItem(new Achievement());
			_Rabbit.PlayerManager [PlayerIndex.Four].Storage.RegisterStorageItem(new Achievement());

			foreach(IGameComponent gc in this.Components)
			{
				GameComponent c = (GameComponent)gc;

				if(c.GetType() == typeof(GamerServicesComponent))
				{
					_GameServicesComponent = c as GamerServicesComponent;
				}
			}

			if(_GameServicesComponent == null)
			{
				_GameServicesComponent = new GamerServicesComponent(this);
				Components.Add(_GameServicesComponent);
			}

			AlretraRabbit.Instance.GraphicsManager.Enabled = false;

			graphics.PreferredBackBufferWidth = 1280;
			graphics.PreferredBackBufferHeight = 720;
			_Rabbit.GraphicsManager.ClearBuffer = false;
			_Rabbit.GraphicsManager.Enabled=true;
			this.IsFixedTimeStep=false;
			
			Storage.Attach(this, true);
			Network.Attach(this);
			
			if (Storage.Instance.StartLoading())
			{
				Storage.Instance.ReselectStorage();
			}
			
		}

		protected override void LoadContent()
		{
			_MainFont = Content.Load<SpriteFont>("Fonts/Foo");
            AlretraRabbit.Instance.SoundManager.LoadSounds("Content/Sound/Pidgypoop");
			FontManager.Instance.AddFont("Ravie", Content.Load<SpriteFont>("Fonts/Ravie"));
			FontManager.Instance.AddFont("Foo", _MainFont);

			#region Video Member

			_MenuIntro = Content.Load<Video>("menu_intro");
			_GameIntro = Content.Load<Video>("game_intro");
			AlretraRabbit.Instance.SoundManager.PreloadMusic("mus_intro_menu");

			_VideoPlayer = new VideoPlayer();
			_CurrentScreen = ScreenEnum.MenuIntro;
			AlretraRabbit.Instance.SoundManager.PreloadMusic("mus_intro_menu");
			_StartIntro = true;
			_VideoDest = new Rectangle(0, 0, 1280, 720);
			#endregion

			base.LoadContent();
        }

		protected override void CreateScreens()
		{
			SetScreen(ScreenEnum.Menu);

			stage.isActive = false;
			this.Update(new GameTime());
		}

		public void SetScreen(ScreenEnum screen)
		{
			if (_CurrentScreen == screen)
				return;

			Screen remove = stage.GetCurrentScreen();
			stage.RemoveScreen(remove);

			GC.Collect();

			switch (screen)
			{
				case ScreenEnum.Menu:
					stage.AddScreen(new MenuScreen());
					if (_VideoPlayer.State != MediaState.Playing && !_StartIntro)
					{
						AlretraRabbit.Instance.SoundManager.PlayMusic("mus_menu");
					}
					screen = ScreenEnum.MenuIntro; // Update activates the menu's stage (after the intro) only in MenuIntro
					break;

				case ScreenEnum.Game:
					AlretraRabbit.Instance.SoundManager.PreloadMusic("mus_intro_game");
					_StartIntro = true;
					stage.AddScreen(new ProtoScreen());
					AlretraRabbit.Instance.SoundManager.StopMusic();
					break;
			}

			if (_musIntro != null && _musIntro.IsPlaying)
				_musIntro.Stop(AudioStopOptions.Immediate);

				stage.SetScreen(0);
				stage.Deactivate();
	
			_CurrentScreen = screen;
		}

		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update(GameTime gameTime)
		{
#if DEBUG			
			AlretraRabbit.Instance.Input.UpdateDebugKeys();
#endif
			PerformanceMonitor.OpenBreakpoint("Totoal.update");

			this.IsFixedTimeStep=false;

			GameTimeExtend.SetAsBuffer(gameTime);
			if (!Guide.IsTrialMode)
			{
				if (Highscores2.Network.Instance.CurrentSession() == null && _HigScoreSyncActive == false)
				{
					var pl = AlretraRabbit.Instance.PlayerManager;
					foreach (var p in pl.ListPlayers())
					{
						if (p.IsAlowedToPlayOnline)
						{
							Highscores2.Network.Instance.ShareSomeHighscores();
							_HigScoreSyncActive = true;
							break;
						}
					}
				}
			}

			switch (_CurrentScreen)
			{
				case ScreenEnum.MenuIntro:

					if (_musIntro != null && _musIntro.IsStopped)
					{
						AlretraRabbit.Instance.SoundManager.PlayMusic("mus_menu");
						_musIntro = null;
					}
					
					if (_VideoPlayer.State != MediaState.Playing)
					{
						if (_StartIntro)
						{
							_VideoPlayer.Play(_MenuIntro);
							_musIntro = AlretraRabbit.Instance.SoundManager.Play("mus_intro_menu");
							AlretraRabbit.Instance.SoundManager.PreloadMusic("mus_menu");

							_StartIntro = false;
						}
						else
						{
							stage.Activate();
						}
					}
					break;

				case ScreenEnum.Game: 
                    if ( stage.GetCurrentScreen().BackGroundLoadComplite )
                    {
                        if ( AlretraRabbit.Instance.Input.Pad.IsHit ( Buttons.A ) || AlretraRabbit.Instance.Input.Key.IsHit ( Keys.Enter ) )
                        {
                            _StartIntro = false;
                            if(  _VideoPlayer.State == MediaState.Playing )
                            {
                                _VideoPlayer.Stop ();
                            }
                        }
                    }

					if (_VideoPlayer.State != MediaState.Playing)
					{
						if ( _musIntro != null && _musIntro.IsStopped )
						{
							AlretraRabbit.Instance.SoundManager.PlayMusic ( "mus_ingame" );
							_musIntro = null;
						}

						if ( _StartIntro )
						{
							_VideoPlayer.Play ( _GameIntro );
							_musIntro = AlretraRabbit.Instance.SoundManager.Play ( "mus_intro_game" );
							AlretraRabbit.Instance.SoundManager.PreloadMusic ( "mus_ingame" );
							_StartIntro = false;
						}
						else
						{
							stage.Activate();
						}
					}
					break;

			}
			base.Update(gameTime);
			
			PerformanceMonitor.CloseBreakpoint("Totoal.update");
			
		}

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime)
		{

			base.Draw(gameTime);

			if (_VideoPlayer.State == MediaState.Playing)
			{
				spriteBatch.Begin();
				spriteBatch.Draw(_VideoPlayer.GetTexture(), _VideoDest, Color.White);
				spriteBatch.End();

                if ( _CurrentScreen == ScreenEnum.Game  )
                {
                    if ( stage.GetCurrentScreen ()._LoaderRequestPending  )
                    {
                        DrawLoading ( new Vector2 ( 550, 600 ), gameTime );
                    }
                    else
                    {
                        spriteBatch.Begin ();
                        spriteBatch.DrawString ( _MainFont, "Press A to Skip", new Vector2 ( 500, 600 ), Color.White );
                        spriteBatch.End ();
                    }
                }
            }
            else if ( stage.GetCurrentScreen ()._LoaderRequestPending )
            {
                GraphicsDevice.Clear ( Color.Black );
                DrawLoading ( new Vector2 ( 550, 350 ), gameTime );
            }
        }
        private void DrawLoading ( Vector2 pos, GameTime gameTime )
        {
            _LoadingText.Remove ( 0, _LoadingText.Length );
            _LoadingText.Append ( "Loading " );
            int dotCount = Convert.ToInt32 ( gameTime.TotalGameTime.TotalSeconds * 3 % 3 );
            for ( int i = 0; i < dotCount; i++ )
            {
                _LoadingText.Append ( "." );
            }

            spriteBatch.Begin ();
            spriteBatch.DrawString ( _MainFont, _LoadingText.ToString (), pos, Color.White );
            spriteBatch.End ();
        }
	}
#if WINDOWS || XBOX
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] args)
		{
			using (PidgypoopGame game = new PidgypoopGame())
			{
				game.Run();
			}
		}
	}
#endif
}
