using Alretra.Rabbit.Graphics;

namespace Alretra.Rabbit.Animation
{
    /// <summary>
    /// An animation that changes one ScreenElement
    /// </summary>
    public class ElementAnimator : AnimationBase
    {
        /// <summary>
        /// The animated element
        /// </summary>
        public ScreenElement Element { get; set; }

        public ElementAnimator(float Time)
            : base(Time)
        {
        }
    }
}
