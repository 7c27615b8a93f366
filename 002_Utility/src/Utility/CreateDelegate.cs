/*
 * Defines a generic factory delegate that takes no arguments and returns a value of type T.
 */
namespace Alretra.Rabbit.Utility
{
    public delegate T CreateDelegate<T>();
}
