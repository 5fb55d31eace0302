using System.Collections.Generic;

namespace GARVINOR.Plugins.Collection
{
	public static class CollectionTools
	{
		/// <summary>Creates the list, or clears it when it already exists, so it can be reused.</summary>
		public static void Init<T>(ref List<T> list)
		{
			if (list == null) list = new List<T>();
			else list.Clear();
		}

		/// <summary>Creates or clears the list, then copies source into it.</summary>
		public static void Init<T>(ref List<T> list, IEnumerable<T> source)
		{
			Init(ref list);
			list.AddRange(source);
		}
	}
}
