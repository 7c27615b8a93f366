/*
 * Sprite subclass that only passes the texture name on.
 */
namespace Alretra.Rabbit.Graphics
{
    public class AnimatableSprite : Sprite
    {
        public AnimatableSprite(string Texture)
            : base(Texture)
        {

        }
    }
}
