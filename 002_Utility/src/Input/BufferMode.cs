/*
 * Lists the modes for reading input; Cache and Current are aliases with the same value as Bufferd.
 */
namespace Alretra.Rabbit.Input
{
    public enum BufferMode : byte
    {
        Bufferd,
        Unbuffered,
        Cache = Bufferd,
        Current = Bufferd
    }
}
