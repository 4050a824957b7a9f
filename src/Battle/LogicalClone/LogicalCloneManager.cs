/*
 * Maps source objects to their logical clones during one clone pass. Each clone registers itself
 * under its source, and lookups translate source references into clone references.
 * UpdateAllReferences then makes every registered clone rewrite its own references and empties the
 * map, so registration must finish before it is called.
 */
using UnityEngine;
using System.Collections.Generic;

using Belretec.Battle.LogicalClone;

namespace Belretec.Battle.LogicalClone
{
    public class LogicalCloneManager
    {
        private Dictionary<object, object> dict = new Dictionary<object, object>();

        public void RegisterObject(object o, object n)
        {
            // The indexer overwrites, so registering the same source twice keeps the last clone.
            dict[o] = n;
        }

        /// <summary>
        /// The clone of o, with T taken from o.
        /// </summary>
        public T GetNew<T>(T o) where T : class
        {
            return GetNew<T>((object)o);
        }

        /// <summary>
        /// Returns null when o is null, when o was never registered, or when its clone is not a T.
        /// </summary>
        public T GetNew<T>(object o) where T : class
        {
            if (o == null)
                return null;

            object n;
            dict.TryGetValue(o, out n);
            
            return n as T;
        }

        public void UpdateAllReferences()
        {
            foreach (var o in dict.Values)
                if (o is ILogicalCloneInitableGeneric)
                    (o as ILogicalCloneInitableGeneric).UpdateLogicalCloneReferences(this);
            // After clearing, every lookup returns null, so the manager is only useful for a
            // single pass.
            dict.Clear();
        }

        /// <summary>
        /// Leaves o untouched when no clone is found, so references to unregistered objects keep
        /// pointing at the source.
        /// </summary>
        public void UpdateThis<T>(ref T o) where T : class 
        {
            var t = GetNew<T>(o);
            if (t != null)
                o = t;
        }
    }
}
