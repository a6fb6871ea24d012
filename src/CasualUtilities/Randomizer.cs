using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CasualUtilities
{
	public static class Randomizer
	{
		/// <summary>
		/// Returns default(T) when the collection is empty.
		/// </summary>
		public static T GetRandomElementFromCollection<T>(ICollection<T> collection)
		{
			if (collection.Count <= 0)
				return default(T);

			return collection.ElementAt(Random.Range(0, collection.Count));
		}

		/// <summary>
		/// Returns a shuffled copy; the source is left as it is.
		/// </summary>
		public static T[] Randomize<T>(IEnumerable<T> collection)
		{
			T[] shuffled = collection.ToArray();
			for (int i = shuffled.Length - 1; i > 0; --i)
			{
				int j = Random.Range(0, i + 1);
				T temp = shuffled[i];
				shuffled[i] = shuffled[j];
				shuffled[j] = temp;
			}
			return shuffled;
		}
	}
}
