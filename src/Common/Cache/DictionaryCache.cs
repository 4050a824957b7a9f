/*
 * Base for caches that index the elements of their response by a long key. The index is rebuilt
 * after every successful update or Set. Lookups come in a strict form that needs fresh data and a
 * safe form that accepts stale data.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.UI;
using Elrezo;

namespace Belretec.Common.Cache
{
    public abstract class DictionaryCache<TCache, TInfo, TValue> : BaseCache<TCache, TInfo>
        where TCache : BaseCache<TCache, TInfo>, new()
        where TInfo : class
    {
        protected abstract long GetKey(TValue value);

        protected abstract List<TValue> GetList(TInfo data);

        /// <summary> dictionary初期化 </summary>
        protected  Dictionary<long, TValue> dictionary = new Dictionary<long, TValue>();

        protected  DictionaryCache() : base()
        {
        }

        public override bool IsInvalid()
        {
            return info == null || dictionary == null;
        }

        /// <summary>
        /// If a sync is needed, the lookup waits for a forced fetch whose callback runs only on
        /// success, so a failed fetch reports nothing. When logged out, the fetch passes back old
        /// data and the lookup then calls onNotFound, because a sync is still needed.
        /// </summary>
        public virtual void UnsafeGetById(long id, Action<TValue> callback, Action onNotFound = null)
        {
            if (IsNeedSync())
            {
                CoroutineRunner.Instance.SafeStartCoroutine(ForceUpdateCache(data =>
                {
                    GetById(id, callback, onNotFound);
                }));
            }
            else
            {
                CoroutineRunner.Instance.SafeDoAfterEndOfFrame(() => GetById(id, callback, onNotFound));
            }
        }

        protected override void AfterUpdate()
        {
            this.dictionary = new Dictionary<long, TValue>();
            var l = GetList(info);
            for (var i = 0; i < l.Count; i++) {
                // Dictionary.Add throws ArgumentException when two elements share a key, so GetKey
                // must give each element of the list a distinct key.
                dictionary.Add(GetKey(l[i]), l[i]);
            }
        }

        public virtual void GetById(long id, Action<TValue> callback, Action onNotFound = null)
        {
            var r = GetById(id);
            if (r.IsDefined)
            {
                callback.SafeCall(r.Get());
            }
            else
            {
                onNotFound.SafeCall();
            }
        }

        public virtual Option<TValue> GetById(long id)
        {
            if (IsNeedSync())
            {
                return new None<TValue>();
            }
            return dictionary.ContainsKey(id) ? (Option<TValue>)new Some<TValue>(dictionary[id]) : new None<TValue>();
        }

        public virtual Option<TValue> SafeGetById(long id)
        {
            if (IsInvalid())
            {
                return new None<TValue>();
            }
            return dictionary.ContainsKey(id) ? (Option<TValue>)new Some<TValue>(dictionary[id]) : new None<TValue>();
        }

        public virtual Option<List<TValue>> SafeGetAll() {
            if (IsInvalid())
            {
                return new None<List<TValue>>();
            }
            // Returns a new list copied from the values, so callers can change it without touching
            // the index.
            return new Some<List<TValue>>(new List<TValue>(dictionary.Values));
        }
    }
}
