/*
 * Declares the interface for GUI controls: an enabled flag and an update that reads input.
 */
using Alretra.Rabbit.Input;
namespace Alretra.Rabbit.Gui
{
    public interface IGuiControl
    {
        bool Enabled { get;}
        void Update(InputManager im);
    }
}
