// Stand-in for V2D's V2DRuntime.Components.TextBox and DDW.Display.FontManager, written from their callers:
// a text drawn in the font FontManager holds under the view's font name.
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DDW.V2D;

namespace DDW.Display
{
    public class FontManager
    {
        private static readonly FontManager _Instance = new FontManager();
        private readonly Dictionary<string, SpriteFont> _Fonts = new Dictionary<string, SpriteFont>();

        public static FontManager Instance
        {
            get { return _Instance; }
        }

        public void AddFont(string name, SpriteFont font)
        {
            _Fonts[name] = font;
        }

        public SpriteFont GetFont(string name)
        {
            SpriteFont font;
            _Fonts.TryGetValue(name ?? "", out font);
            return font;
        }
    }
}

namespace V2DRuntime.Components
{
    public class TextBox : DDW.Display.Sprite
    {
        public string Text { get; set; }

        public TextBox(Texture2D texture, V2DInstance inst)
            : base(texture, inst)
        {
            Text = inst.Text ?? "";
        }

        public override void Draw(SpriteBatch batch)
        {
            SpriteFont font = DDW.Display.FontManager.Instance.GetFont(instance.Font ?? "Foo");
            if (font == null || string.IsNullOrEmpty(Text)) return;
            var text = new StringBuilder(Text.Length);
            foreach (char c in Text)
            {
                if (c == '\n' || font.Characters.Contains(c)) text.Append(c);
            }
            Color color = instance.Color.A == 0 ? Color.White : instance.Color;
            batch.DrawString(font, text, WorldPosition, color * MathHelper.Clamp(WorldAlpha, 0f, 1f), WorldRotation, Origin, WorldScale, SpriteEffects.None, 0f);
        }
    }
}
