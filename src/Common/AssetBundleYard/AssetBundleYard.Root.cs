/*
 * Yards cache objects loaded through AssetDownloadManager, keyed by path. AssetBundleYard keeps
 * loaded objects in bundleDictionary and pending callbacks in callbacksDictionary; a key in
 * callbacksDictionary means a load is in progress. A release requested while a load is in progress
 * goes into releaseReservation and is applied after the callbacks run. LimitedAssetBundleYard lets
 * callers pin paths in keysToKeep, holds their objects in keepingObjects and records when each
 * path was last used. When a use pushes the pinned count above MaxKeepingBundleCount, the next
 * Update unpins the least recently used paths. CardYard is a sprite yard capped at 100 pinned
 * objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Cache;
using AssetFileLoaders;
using Elrezo;
using UnityEngine;

namespace Belretec.Common.AssetBundleYard
{
    public class CardYard : LimitedAssetBundleYard<CardYard, Sprite>, IIndependentSingletonMonoBehaviour
    {
        public static CardYard Instance
        {
            get { return OneSceneSingletonMonoBehaviourInstanceGetter<CardYard>.GetInstance(); }
        }

        public override int MaxKeepingBundleCount
        {
            get { return 100; }
        }
    }

    public abstract class LimitedAssetBundleYard<TYard, TObj>
        : WeakAssetBundleYard<TYard, TObj>
            where TYard : LimitedAssetBundleYard<TYard, TObj>
            where TObj : UnityEngine.Object
    {
        public abstract int MaxKeepingBundleCount { get; }
        public int CurrentKeepingBundleCount
        {
            get { return keepingObjects.Count; }
        }

        /// <summary>
        /// keysToKeep holds the paths a caller wants pinned; keepingObjects holds the objects
        /// actually loaded for those paths.
        /// </summary>
        protected HashSet<string> keysToKeep = new HashSet<string>();
        protected Dictionary<string, TObj> keepingObjects = new Dictionary<string, TObj>();
        protected Dictionary<string, float> lastUseTimes = new Dictionary<string, float>();

        /// <summary>
        /// Set by UseByPath so that trimming happens once in the next Update, not on every use.
        /// </summary>
        bool needCheckRelease = false;

        void Update()
        {
            if (needCheckRelease)
            {
                needCheckRelease = false;
                CheckRelease();
            }
        }

        void CheckRelease()
        {
            // 保持しているキャッシュ数が絶対数を超えている場合、
            // 最も使われていないキャッシュを削除
            if (keepingObjects.Count <= MaxKeepingBundleCount)
                return;

            // Example: 103 pinned with a cap of 100 takes the 3 oldest by last-use time. Paths
            // with a pending release or no recorded use are skipped, so fewer may be removed.
            var sortedPaths = keepingObjects.Keys
                .Where(path => !releaseReservation.Contains(path))
                .Where(path => lastUseTimes.ContainsKey(path))
                .OrderBy(path => lastUseTimes[path])
                .Take(keepingObjects.Count - MaxKeepingBundleCount);

            // Trimming only removes entries from keepingObjects; keysToKeep and bundleDictionary
            // are left as they are.
            foreach (var path in sortedPaths)
            {
                keepingObjects.Remove(path);
            }
        }

        public void AddKeepObjects(IEnumerable<string> paths)
        {
            foreach (var path in paths)
            {
                AddKeepObject(path);
            }
        }

        /// <summary>
        /// Clears every existing pin first, so afterwards exactly the given paths are pinned.
        /// </summary>
        public void SetKeepObjects(IEnumerable<string> paths)
        {
            RemoveAllKeepObjects();
            AddKeepObjects(paths);
        }

        public void RemoveKeepObjects(IEnumerable<string> paths)
        {
            foreach (var path in paths)
            {
                RemoveKeepObject(path);
            }
        }

        public void RemoveAllKeepObjects()
        {
            keepingObjects.Clear();
            keysToKeep.Clear();
        }

        /// <summary>
        /// An already-loaded path is pinned at once. Otherwise its object is pinned when a later
        /// UseByPath delivers it. Adding a path that is already in keysToKeep does nothing.
        /// </summary>
        public void AddKeepObject(string path)
        {
            if (!keysToKeep.Contains(path))
            {
                keysToKeep.Add(path);

                if (bundleDictionary.ContainsKey(path))
                {
                    keepingObjects[path] = bundleDictionary[path];
                }
            }
        }

        public void RemoveKeepObject(string path)
        {
            if (keysToKeep.Contains(path))
            {
                keysToKeep.Remove(path);

                if (keepingObjects.ContainsKey(path))
                {
                    keepingObjects.Remove(path);
                }
            }
        }

        public override void UseByPath(string path, Action<Option<TObj>> callback)
        {
            // The use time is recorded before loading, so a use that ends in failure still counts
            // as recent.
            lastUseTimes[path] = Time.realtimeSinceStartup;
            base.UseByPath(path, objOpt =>
            {
                if (keysToKeep.Contains(path) && objOpt.IsDefined)
                {
                    needCheckRelease = true;
                    keepingObjects[path] = objOpt.Get();
                }
                callback.SafeCall(objOpt);
            });
        }

        /// <summary>
        /// Only removes the pin; this override does not destroy or unload the object.
        /// </summary>
        protected override void ReleaseBundle(string path, TObj objTo)
        {
            if (keepingObjects.ContainsKey(path))
            {
                keepingObjects.Remove(path);
            }
            if (keysToKeep.Contains(path))
            {
                keysToKeep.Remove(path);
            }
        }
    }

    public abstract class AssetBundleYard<TYard, TKey, TObjectFrom, TObjectTo, Dict>
        : SingletonMonoBehaviour<TYard>, Cleanable, IAutoCreate
        where TYard : AssetBundleYard<TYard, TKey, TObjectFrom, TObjectTo, Dict>
        where TObjectFrom : UnityEngine.Object
        where TObjectTo : UnityEngine.Object
        where Dict : IDictionary<string, TObjectTo>, new()
    {
        /// <summary>
        /// Its concrete type is Dict, created in the constructor.
        /// </summary>
        protected IDictionary<string, TObjectTo> bundleDictionary;
        protected IDictionary<string, List<Action<Option<TObjectTo>>>> callbacksDictionary;
        protected HashSet<string> releaseReservation;

        /// <summary>
        /// Collects every exception thrown by the callbacks of one load so they can be raised
        /// together.
        /// </summary>
        private class CallbackException : Exception
        {
            public List<Exception> exceptions;
            public CallbackException(List<Exception> exceptions)
            {
                this.exceptions = exceptions;
            }
        }

        protected abstract string ConvertKeyToPath(TKey key);
        protected abstract TObjectTo ConvertObject(TObjectFrom objFrom);

        protected abstract void ReleaseBundle(string path, TObjectTo objTo);

        protected AssetBundleYard()
        {
            bundleDictionary = new Dict();
            callbacksDictionary = new Dictionary<string, List<Action<Option<TObjectTo>>>>();
            releaseReservation = new HashSet<string>();
        }

        public virtual bool IsPrepared(TKey key)
        {
            return bundleDictionary.ContainsKey(ConvertKeyToPath(key));
        }

        public virtual bool IsPreparing(TKey key)
        {
            return callbacksDictionary.ContainsKey(ConvertKeyToPath(key));
        }

        /// <summary>
        /// Returns the cached object if there is one. Otherwise it starts a load and returns None,
        /// so callers ask again later.
        /// </summary>
        public virtual Option<TObjectTo> Get(TKey key)
        {
            var path = ConvertKeyToPath(key);

            TObjectTo obj;
            if (bundleDictionary.TryGetValue(path, out obj))
            {
                return Option.Some(obj);
            }

            Debug.Log(string.Format("#AssetBundle# {0} has not prepared asset bundle: {1}", typeof(TYard).Name, key));
            Prepare(key);
            Debug.Log(string.Format("#AssetBundle# {0} prepare asset bundle: {1}", typeof(TYard).Name, key));
            return Option<TObjectTo>.None();
        }

        public void Prepare(TKey key)
        {
            Use(key);
        }

        public void Use(TKey key, Action<Option<TObjectTo>> callback = null)
        {
            UseByPath(ConvertKeyToPath(key), callback);
        }

        /// <summary>
        /// Three cases: a loaded object goes straight to the callback, a load in progress queues
        /// the callback, and otherwise a new load starts. A null callback is allowed; it only
        /// triggers the load.
        /// </summary>
        public virtual void UseByPath(string path, Action<Option<TObjectTo>> callback)
        {
            if (bundleDictionary.ContainsKey(path))
            {
                callback.SafeCall(Option.Some(bundleDictionary[path]));
                return;
            }

            if (callbacksDictionary.ContainsKey(path))
            {
                if (callback != null)
                {
                    callbacksDictionary[path].Add(callback);
                }
                return;
            }

            callbacksDictionary.Add(path, new List<Action<Option<TObjectTo>>>());
            if (callback != null)
            {
                callbacksDictionary[path].Add(callback);
            }
            StartCoroutine(AssetDownloadManager.Instance.LoadAsync<TObjectFrom>(path, objFromOption =>
            {
                var objToOption = ConvertObject(objFromOption);

                if (objToOption.IsDefined)
                {
                    // Add is safe here because the callbacksDictionary check allows only one load
                    // per path at a time.
                    bundleDictionary.Add(path, objToOption.Get());
                }

                var exceptions = new List<Exception>();
                var callbacks = callbacksDictionary[path];
                // The entry is removed before the callbacks run, so a callback that calls
                // UseByPath again gets the cached object, or starts a new load after a failure,
                // instead of adding to the list being iterated.
                callbacksDictionary.Remove(path);
                foreach (var callcack in callbacks)
                {
                    // One failing callback does not stop the others; their exceptions are thrown
                    // together afterwards.
                    try
                    {
                        callcack.SafeCall(objToOption);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogErrorFormat("exception in callback - {0} \n {1}", ex.Message, ex.StackTrace);
                        exceptions.Add(ex);
                    }
                }

                // If the load failed, nothing is in bundleDictionary and there is nothing to
                // release.
                if (releaseReservation.Contains(path))
                {
                    releaseReservation.Remove(path);
                    if (bundleDictionary.ContainsKey(path))
                    {
                        ReleaseBundleByPath(path);
                    }
                }

                if (exceptions.Count > 0)
                {
                    throw new CallbackException(exceptions);
                }
            }));
        }

        Option<TObjectTo> ConvertObject(Option<TObjectFrom> objFromOption)
        {
            return objFromOption.Map<TObjectTo>(obj => ConvertObject(obj));
        }

        public void Release(TKey key)
        {
            var path = ConvertKeyToPath(key);
            ReleaseByPath(path);
        }

        /// <summary>
        /// A loaded path is released at once, a path still loading is reserved for release once
        /// loading finishes, and an unknown path is ignored.
        /// </summary>
        protected void ReleaseByPath(string path)
        {
            if (bundleDictionary.ContainsKey(path))
            {
                ReleaseBundleByPath(path);
            }
            else if (callbacksDictionary.ContainsKey(path))
            {
                if (!releaseReservation.Contains(path))
                {
                    releaseReservation.Add(path);
                }
            }
        }

        void ReleaseBundleByPath(string path)
        {
            if (!bundleDictionary.ContainsKey(path))
            {
                // Callers check bundleDictionary before calling, so this throws only if that check
                // is skipped.
                throw new NullReferenceException();
            }

            // Unity's bool conversion is false for a destroyed object, so ReleaseBundle is skipped
            // for it but the entry is still removed.
            if (bundleDictionary[path])
            {
                ReleaseBundle(path, bundleDictionary[path]);
            }
            bundleDictionary.Remove(path);
        }

        #region Cleanable

        /// <summary>
        /// Cleaning destroys this yard's GameObject, and every cached entry goes with it. Awake
        /// registers the yard with CacheCleaner for this.
        /// </summary>
        public void CleanCache()
        {
            if (this != null && gameObject != null)
            {
                Destroy(gameObject);
            }
        }

        #endregion

        protected virtual void Awake()
        {
            CacheCleaner.Add(this);
        }
    }
}
