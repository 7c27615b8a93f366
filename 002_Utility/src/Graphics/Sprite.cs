/*
 * Draws one texture through the sprite batch using the element's world position, color, rotation,
 * pivot and scale, with DrawOrder passed as the layer depth. The texture is named by a content
 * path and loaded in LoadContent, or it is assigned directly through Texture2D. ContentLoaded
 * follows whether a texture is present, and Draw skips the sprite until one is.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Alretra.Rabbit.Utility;

namespace Alretra.Rabbit.Graphics
{
    public class Sprite : SpriteBatchElement
    {
        #region - Texture Handling -
        private string _Texture;
        public string Texture
        {
            get { return _Texture; }
            set
            {
                if (_Texture == value) { return; }
                _Texture = value;
                // Changing the path drops the loaded texture and clears ContentLoaded, so the next
                // CallDraw requests a load of the new path.
                ContentLoaded = false;
                _Texture2D = null;
            }
        }

        private Texture2D _Texture2D;
        public Texture2D Texture2D
        {
            get
            {
                return _Texture2D;
            }
            set
            {
                _Texture2D = value;
                // The source rectangle is taken from the texture whenever one is assigned, and
                // assigning a texture counts as loaded.
                _SourceRec = _Texture2D.GetSourceRectangle();
                ContentLoaded = true;
            }
        }
        #endregion

        private Rectangle _SourceRec;

        public Sprite()
        {
            LocalColor = Color.White;
        }

        public Sprite(string Texture)
        {
            this.Texture = Texture;
            LocalColor = Color.White;
        }

        public override void LoadContent(ContentManager cm, GraphicsDevice gd)
        {
            base.LoadContent(cm, gd);
            // The base call marks the sprite loaded. Without a texture, and without a non-empty
            // path to load one from, it is marked unloaded again.
            if (Texture2D == null && Texture != null && Texture != "")
            {
                Texture2D = cm.Load<Texture2D>(Texture);
                return;
            }

            if (Texture2D == null)
            {
                ContentLoaded = false;
            }
        }

        public override void Draw(SpriteBatch sp)
        {
            if (!ContentLoaded) { return; }
            base.Draw(sp);
            
            sp.Draw(
                Texture2D,
                this.WorldPosition,
                this._SourceRec,
                WorldColor,
                WorldRotation,
                WorldPivot,
                WorldScale,
                SpriteEffects.None,
                DrawOrder);
        }

        public override string ToString()
        {
            return string.Format("Sprite {0}", this.Texture);
        }
    }
}
