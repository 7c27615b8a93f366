/*
 * Lists the horizontal alignments for text: left, centered or right.
 */
namespace Alretra.Rabbit.Graphics
{
    public enum TextOrientation
    {
        Left,
        Center,
        Right
    }
}
