using System.Collections.Generic;

namespace CustomExtensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Puts the items of the list in a random order.
        /// </summary>
        public static void Shuffle<T>(this List<T> list)
        {
            // Random.Range's int maximum is exclusive, so j runs from 0 to i. A list of zero or
            // one item is left unchanged.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }
}
