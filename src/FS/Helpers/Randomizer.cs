using System;
using System.Collections.Generic;

namespace FS.Helpers
{
    public static class Randomizer
    {
        /// <summary>
        /// Up to howMany distinct elements, picked at random among those that pass the condition;
        /// fewer when not enough pass.
        /// </summary>
        public static List<T> GetRandomElementsIn2DArray<T>(T[,] array, int howMany, Func<T, bool> condition)
        {
            List<T> candidates = new List<T>();
            foreach (T element in array)
            {
                if (condition(element))
                {
                    candidates.Add(element);
                }
            }
            List<T> picked = new List<T>();
            while (picked.Count < howMany && candidates.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, candidates.Count);
                picked.Add(candidates[index]);
                candidates.RemoveAt(index);
            }
            return picked;
        }
    }
}
