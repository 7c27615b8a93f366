/*
 * Draws one text string with a SpriteFont loaded by content path, placed from the element's world
 * transform. Setting Text, and later loading the font, removes characters the font cannot render.
 * The measured size is cached and measured again in Draw after the text changes. Orientation
 * shifts the text horizontally around its position, and CenterText shifts it vertically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Alretra.Rabbit.Graphics
{
    public class Lable : SpriteBatchElement
    {
        #region - Text handling -

        private string _Text;
        public string Text
        {
            get { return _Text; }
            set
            {
                // Besides skipping work, this equality check ends the recursion. ValidateString
                // assigns Text again, and its second pass finds nothing to remove and returns
                // here.
                if (_Text == value) { return; }
                _Text = value;
                _SizeValid = false;
                ValidateString();
            }
        }

        public string Font { get; set; }

        #endregion

        public bool CenterText { get; set; }

        private SpriteFont _SpriteFont;

        public Lable()
        {
            Font = "Fonts/Default";
            LocalColor = Microsoft.Xna.Framework.Color.Black;
            Text = "";
            CenterText = false;
        }

        public Lable(string Text) : this()
        {
            this.Text = Text;
        }

        public override void LoadContent(ContentManager cm, GraphicsDevice gd)
        {
            _SpriteFont = cm.Load<SpriteFont>(Font);
            // Text set before the font existed was left unfiltered, so it is checked now.
            ValidateString();
            base.LoadContent(cm, gd);
        }

        private Vector2 _Size;
        private bool _SizeValid;

        public TextOrientation Orientation { get; set; }

        public override void Draw(SpriteBatch sp)
        {
            base.Draw(sp);
            // Measured on the first draw after a text change, which needs the font that
            // LoadContent loads.
            if (!_SizeValid)
            {
                _SizeValid = true;
                _Size = _SpriteFont.MeasureString(_Text);
            }

            Vector2 localLocation = WorldPosition;

            // Example: text 100 wide at X 400 starts at 350 when centered and at 300 when
            // right-aligned.
            switch (Orientation)
            {
                case TextOrientation.Center:
                    {
                        localLocation.X -= _Size.X / 2;
                        break;
                    }
                case TextOrientation.Left: break;
                case TextOrientation.Right:
                    {
                        localLocation.X -= _Size.X;
                        break;
                    }
            }

            if(CenterText)
            {
                localLocation = new Vector2(
                                localLocation.X,
                                localLocation.Y - _Size.Y/2);
            }
            
            sp.DrawString(
                _SpriteFont, 
                Text, 
                localLocation,
                WorldColor,
                WorldRotation,
                WorldPivot,
                WorldScale,
			SpriteEffects.None,
                0.0f);
        }

        public override string ToString()
        {
            return string.Format("Lable {0}", this.Text);
        }

        #region - String validation -

        /// <summary>
        /// One buffer shared by all labels and reused on each validation.
        /// </summary>
        private static StringBuilder _ValidateString = new StringBuilder();

        private void ValidateString()
        {
            if (_SpriteFont == null) { return; }
            _ValidateString.Remove(0, _ValidateString.Length);
            _ValidateString.Append(Text);

            var res = _SpriteFont.Characters;

            for (int x = 0; x < _ValidateString.Length; x++)
            {
                char c = _ValidateString[x];
                // Line breaks are kept even when the font lacks them. After a removal x steps
                // back, so the character that moved into slot x is checked too.
                if (c != '\r' && c != '\n' && !res.Contains(c))
                {
                    _ValidateString.Remove(x, 1);
                    x--;
                }
            }
            this.Text = _ValidateString.ToString();
        }
        #endregion
    }
}
