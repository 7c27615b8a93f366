using System.Collections.Generic;

namespace Alretra.Rabbit.Utility
{
    /// <summary>
    /// A circular buffer for object caching
    /// </summary>
    /// <typeparam name="T">The objecttype that should be buffered</typeparam>
    public class ObjectCache<T>
    {
        private T[] _Objects;
        private bool[] _Used;
        private int _Size;
        private int _CircularIndex;
        /// <summary>
        /// The setter wraps the index into 0 to _Size - 1, e.g. with size 4 setting 4 yields 0. A
        /// size of 0 makes the modulo throw.
        /// </summary>
        private int CircularIndex
        {
            get
            {
                return _CircularIndex;
            }
            set
            {
                _CircularIndex = value;
                if (_CircularIndex >= _Size)
                {
                    _CircularIndex %= _Size;
                }
            }
        }

        /// <summary>
        /// Yields every slot, used or not, including slots never pushed, which hold default(T).
        /// </summary>
        public System.Collections.IEnumerable ListAll()
        {
            foreach(T element in _Objects)
            {
                yield return element;
            }
        }

        /// <summary>
        /// Initislizes a new ObjectCache with the given size
        /// </summary>
        /// <param name="Size">The maximum number of objects that should be buffered</param>
        public ObjectCache(int Size)
        {
            _Objects = new T[Size];
            _Used = new bool[Size];
            this._Size = Size;
        }

        /// <summary>
        /// Returns true if the element at the given index is used, otherwise false
        /// </summary>
        /// <param name="index">The index to test</param>
        /// <returns>true if the element at the given index is used, otherwise false</returns>
        public bool IsUsed(int index)
        {
            return _Used[index];
        }

        /// <summary>
        /// Sets the element at the given index
        /// </summary>
        /// <param name="element">The element</param>
        /// <param name="index">The index</param>
        public void Push(T element, int index)
        {
            // Push does not touch the used flag; the slot must be claimed through GetNext or
            // GetElement.
            _Objects[index] = element;
        }

        /// <summary>
        /// Gets the next index holding an unused element
        /// </summary>
        /// <returns>The next unused element</returns>
        public int GetNext()
        {
            // The search starts after the current index, so on a fresh cache the first index
            // returned is 1 and slot 0 is tried last.
            int start = _CircularIndex;
            int count = 0;
            while (count < 1)
            {
                CircularIndex += 1;
                if (!_Used[_CircularIndex])
                {
                    // The slot is claimed before returning, so two successive calls never return
                    // the same free slot.
                    _Used[_CircularIndex] = true;
                    return CircularIndex;
                }
                // After a full circle with no free slot, the loop ends and the start index is
                // returned although it is still in use.
                if (_CircularIndex == start)
                {
                    count++;
                }

            }
            return CircularIndex;
        }

        public T GetElement(int index)
        {
            // Reading an element claims its slot as well.
            _Used[index] = true;
            return _Objects[index];
        }

        public void Free(int index)
        {
            // Only the flag is cleared; the object stays in the slot for reuse.
            _Used[index] = false;
        }
    }
}
