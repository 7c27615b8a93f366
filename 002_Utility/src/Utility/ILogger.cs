/*
 * Declares a minimal logging interface that writes one line of text per call.
 */
namespace Alretra.Rabbit.Utility
{
    public interface ILogger
    {
        void WriteLine(string Text);
    }
}
