/*
 * Keeps one shared WaitForSeconds per distinct duration and a single WaitForEndOfFrame, so
 * coroutines can reuse them instead of allocating new ones.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FS.Coroutines.Utils
{
    /// <summary>
    /// Shared yield instructions, one WaitForSeconds per duration.
    /// </summary>
    public static class Yielder
    {
        private static readonly Dictionary<float, WaitForSeconds> waits = new Dictionary<float, WaitForSeconds>();
        public static WaitForEndOfFrame EndOfFrame { get; } = new WaitForEndOfFrame();

        public static WaitForSeconds Get(float seconds)
        {
            // Keys are exact float values, and entries are never removed.
            if (!waits.TryGetValue(seconds, out WaitForSeconds wait))
            {
                wait = new WaitForSeconds(seconds);
                waits.Add(seconds, wait);
            }
            return wait;
        }
    }
}
