/*
 * An enumerator over nothing: MoveNext always returns false, Current gives the type's default
 * value, and Dispose and Reset do nothing.
 */
using System.Collections.Generic;

namespace Alretra.Rabbit.Utility
{
    public class EmptyEnumerator<T> : IEnumerator<T>
    {
        public T Current
        {
            get { return default(T); }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        public void Dispose()
        {

        }

        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {
            
        }
    }
}
