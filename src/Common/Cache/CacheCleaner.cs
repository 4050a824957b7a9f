/*
 * Holds every cache that registered itself on first access to Instance, and marks them all dirty
 * on request so each refetches at its next sync check.
 */
using System.Collections.Generic;

namespace Belretec.Common.Cache
{
    public static class CacheCleaner
    {
        private static List<Cleanable> caches = new List<Cleanable>();

        public static void Add(Cleanable cache)
        {
            caches.Add(cache);
        }

        public static void CleanCaches() {
            var removed = new List<Cleanable>();

            foreach (var cache in caches) {
                if (cache == null)
                {
                    removed.Add(cache);
                }
                else
                {
                    UnityEngine.Debug.LogFormat("#Cache# clean {0}", cache.GetType().Name);
                    cache.CleanCache();
                }
            }

            // Null entries are removed after the loop because changing the list inside the foreach
            // would break its enumerator.
            foreach (var r in removed) {
                caches.Remove(r);
            }
        }

    }
}
