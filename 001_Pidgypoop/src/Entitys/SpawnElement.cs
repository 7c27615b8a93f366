/*
 * Holds one spawn candidate with its definition, a weight for random picks and a distance;
 * comparison uses only Distance, so List.Sort orders elements nearest first.
 */
using System;

namespace Alretra.Pidgypoop.Entitys
{
	/// <summary>
	/// A element of a <typeparamref name="T"/>
	/// </summary>
	public class SpawnElement<T> : IComparable<SpawnElement<T>>
	{
		public T Def { get; set; }
		public float Weight { get; set; }
		public float Distance { get; set; }

		public SpawnElement(T def, float weight)
		{
			Def = def;
			Weight = weight;
		}

		public SpawnElement(T def, float weight, float distance)
			: this(def, weight)
		{
			Distance = distance;
		}

		int IComparable<SpawnElement<T>>.CompareTo(SpawnElement<T> other)
		{
			return Distance.CompareTo(other.Distance);
		}
	}
}
