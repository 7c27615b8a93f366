/*
 * Collects spawn elements at fixed distances; FillQueue sorts them by ascending Distance and
 * appends them to the caller's queue without clearing it.
 */
using System;
using System.Collections.Generic;

namespace Alretra.Pidgypoop.Entitys
{
    public class SpawnGroup<T> : SpawnElement<T>
    {
        public List<SpawnElement<T>> Elements = new List<SpawnElement<T>>();
        private bool IsSorted = false;

        /// <summary>
        /// This constructor leaves Elements empty, while the other one adds its own definition as
        /// the first element.
        /// </summary>
        public SpawnGroup() : base(default(T),0) { }

        public SpawnGroup(T def, float weight) : base(def, weight) { 
            Elements.Add(new SpawnElement<T>(def,weight));
        }

        public void Sort()
        {
            Elements.Sort();
        }

        public void FillQueue(Queue<SpawnElement<T>> queue)
        {
            if (!IsSorted) Sort();

            foreach (SpawnElement<T> child in Elements)
                queue.Enqueue(child);
        }

    }
}
