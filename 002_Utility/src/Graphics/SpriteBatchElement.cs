/*
 * Bridges the tree's GraphicsManager draw to a SpriteBatch draw. It borrows the batch, hands it to
 * the SpriteBatch overload that subclasses implement, then frees it again.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Alretra.Rabbit.Graphics
{
    public class SpriteBatchElement : ScreenElement
    {
        
        public override void Draw(GraphicsManager gm)
        {
            base.Draw(gm);
            SpriteBatch spr = gm.RequestSpriteBatch();
            this.Draw(spr);
            gm.FreeSpriteBatch();
        }

        public virtual void Draw(SpriteBatch sp)
        {
        }
    }
}
