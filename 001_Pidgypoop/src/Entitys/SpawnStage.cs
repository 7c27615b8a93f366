/*
 * Holds one spawn stage: weighted candidate names, the gap range, the stage length, the name
 * spawned when the stage ends and a background name. Elements are kept sorted by descending
 * weight, and the sort is redone lazily after each addition.
 */
using System;
using System.Collections.Generic;

namespace Alretra.Pidgypoop.Entitys
{
	/// <summary>
	/// A class for spawn calculations
	/// </summary>
	public class SpawnStage<T> where T : IComparable<T>
	{
		private List<SpawnElement<T>> _Elements = new List<SpawnElement<T>>();
		private bool _RequireSort = true;

		private Random r = new Random();

		public float MinSpawnDist { get; set; }
		public float MaxSpawnDist { get; set; }
		public float TotalSize { get; set; }

		public T LastSpawn { get; set; }
		public string Background { get; set; }

		public string Name { get; set; }

		public SpawnStage()
		{
			Background = "city";
		}

		public void AddElement(T def, float Weight)
		{
			_Elements.Add(new SpawnElement<T>(def, Weight));
			_RequireSort = true;
		}

		public int SortByWeight(SpawnElement<T> x, SpawnElement<T> y)
		{
			return y.Weight.CompareTo(x.Weight);
		}

		private void SortElements()
		{
			_Elements.Sort(SortByWeight);
			_RequireSort = false;
		}

		/// <summary>
		/// A draw in [0,1) loses each weight, heaviest first; weights 0.5, 0.3, 0.2 and a draw of
		/// 0.6 give 0.1 and then -0.2, so the second element wins. A winner equal to lastSpawn is
		/// skipped, and when nothing qualifies the heaviest element is returned, even if it
		/// repeats.
		/// </summary>
		public T RandomElement(T lastSpawn)
		{
			if (_RequireSort)
				SortElements();

			float weight = Convert.ToSingle(r.NextDouble());

			foreach (SpawnElement<T> el in _Elements)
			{
				weight -= el.Weight;

				if (weight < 0 && el.Def.CompareTo(lastSpawn) != 0)
					return el.Def;
			}

			return _Elements[0].Def;
		}
	}
}
