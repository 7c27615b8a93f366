/*
 * A scrolling highscore table that shows ten rows at a time. UpdateScores rebuilds one
 * HighScoreLine child for each of up to 50 stored scores. It runs at Initialize and whenever
 * Storage raises HighscoresChanged. Update reads up and down input only while the view is settled;
 * a move changes a target row index clamped to 0..40. On the next tick the index snaps to the
 * target, and the rows are hidden or laid out again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DDW.V2D;
using Microsoft.Xna.Framework.Storage;
using DDW.Display;
using Alretra.Rabbit.Input;
using Highscores2;
using Alretra.Rabbit;

namespace Alretra.Pidgypoop.Gui
{
    public class HighScore:Sprite
    {
        /// <summary>
        /// Index of the top visible row; _TargetPos is where input wants it, applied on the
        /// following Update.
        /// </summary>
        int _Pos;
        int _TargetPos;

        List<HighScoreLine> _Lines = new List<HighScoreLine>();

        public HighScore(Texture2D texture, V2DInstance inst) : base(texture, inst)
        {
            Storage.Instance.HighscoresChanged += new EventHandler(Instance_HighscoresChanged);
        }

        public override void Initialize()
        {
            base.Initialize();
            this.Stop();
            UpdateScores();
        }

        void Instance_HighscoresChanged(object sender, EventArgs e)
        {
            UpdateScores();
        }

        public override void Update(GameTime gameTime)
        {
            // Input is read only when _Pos equals _TargetPos, so at most one move happens every
            // two ticks.
            if (_Pos == _TargetPos)
            {
                if (AlretraRabbit.Instance.Input.Key.IsPressed(Keys.Up) || AlretraRabbit.Instance.Input.Pad.IsPressed(Buttons.DPadUp) || AlretraRabbit.Instance.Input.Pad.IsPressed(Buttons.LeftThumbstickUp))
                    MoveUp();

                if (AlretraRabbit.Instance.Input.Key.IsPressed(Keys.Down) || AlretraRabbit.Instance.Input.Pad.IsPressed(Buttons.DPadDown) || AlretraRabbit.Instance.Input.Pad.IsPressed(Buttons.LeftThumbstickDown))
                    MoveDown();
            }
            else
            {
                _Pos = _TargetPos;
                for (int i = 0; i < _Lines.Count; i++)
                {
                    HighScoreLine line = _Lines[i];
                    // Rows _Pos through _Pos + 9, ten in all, stay visible; rows above and below
                    // are hidden.
                    if (i < _Pos)
                    {
                        line.Visible = false;
                    }
                    else if (i > _Pos + 9)
                    {
                        line.Visible = false;
                    }
                    else
                    {
                        line.Visible = true;
                        // Rows are spaced 46 px from y 190. With _Pos 3, row 5 lands at 190 + 2 *
                        // 46 = 282.
                        line.Position = new Vector2(line.Position.X, 190 + (i - _Pos) * 46);
                    }
                }
            }

            base.Update(gameTime);
        }

        public void MoveUp()
        {
            _TargetPos--;
            if (_TargetPos < 0)
                _TargetPos = 0;
        }

        public void MoveDown()
        {
             _TargetPos++;
             // 40 is the last top index that still fills ten rows out of fifty (rows 40 to 49).
             if (_TargetPos > 40)
                 _TargetPos = 40;
        }

        public void UpdateScores()
        {
            // Old rows are destroyed and the list is cleared first, so each change replaces the
            // table instead of stacking new rows onto it.
            foreach (HighScoreLine line in _Lines)
            {
                line.DestroyAfterUpdate();
            }
            _Lines.Clear();

            Highscore[] highscores = Storage.Instance.QueryHighscores(null, null, null, null, 50);
            for (int n = 0; n < highscores.Length; n++)
            {
                HighScoreLine line = HighScoreLine.Prototype.Create<HighScoreLine>();
                line.Name = "lol";
                _Lines.Add(line);
                line.Position = new Vector2(125f, 190 + n * 46);
                line.Place = n + 1;
                line.Score = highscores[n].Score;
                line.Distance = highscores[n].Statistic;
                line.Name = highscores[n].Gamertag;
                // The Note field must hold an integer; int.Parse throws on anything else.
                line.Sight = int.Parse(highscores[n].Note);
                // Only the first ten rows start visible, which matches the scroll reset to 0
                // below.
                if (n >= 10)
                    line.Visible = false;
                AddChild(line);
            }
            _Pos = 0;
            _TargetPos = 0;
        }

        public override void Activate()
        {
            base.Activate();
        }
        public override void Draw(SpriteBatch batch)
        {
            base.Draw(batch);
        }
    }
}
