/*
 * Base for caches whose response holds a list of elements that are looked up by id with a linear
 * scan. The list is re-read from the response on every access through List, so it always reflects
 * the current info.
 */
using Belretec.Common.UI;
using Belretec.Network;
using System;
using System.Collections.Generic;
using Elrezo;

namespace Belretec.Common.Cache {
    public abstract class ListCache<TCache, TInfo, TElement>
        : BaseCache<TCache, TInfo>
            where TCache : BaseCache<TCache, TInfo>, new()
            where TInfo : class
    {
        protected ListCache() : base()
        {
        }

        protected abstract long GetId(TElement value);

        protected abstract List<TElement> GetList(TInfo data);

        protected List<TElement> List {
            get {
                return GetList(info);
            }
        }

        public override bool IsInvalid() {
            return info == null || List == null;
        }

        /// <summary>
        /// When a sync is needed, the lookup runs after a forced fetch whose callback fires only on
        /// success, so a failed fetch calls neither callback nor onNotFound. When logged out, the
        /// fetch hands back old data and the lookup then reports not found.
        /// </summary>
        public virtual void UnsafeGetById(long id, Action<TElement> callback, Action onNotFound = null) {
            if (IsNeedSync()) {
                CoroutineRunner.Instance.SafeStartCoroutine(ForceUpdateCache(data => {
                    GetById(id, callback, onNotFound);
                }));
            } else {
                CoroutineRunner.Instance.SafeDoAfterEndOfFrame(() => GetById(id, callback, onNotFound));
            }
        }

        protected virtual void GetById(long id, Action<TElement> callback, Action onNotFound = null) {
            var r = GetById(id);

            if (r.IsDefined) {
                callback.SafeCall(r.Get());
            } else {
                onNotFound.SafeCall();
            }
        }

        public virtual Option<TElement> GetById(long id) {
            if (IsNeedSync()) {
                return new None<TElement>();
            }

            // Ids are compared in list order, so with duplicate ids the first element wins.
            // GetById returns None while the data is stale or dirty, whereas SafeGetById below
            // only needs data to exist.
            for (var i = 0; i < List.Count; i++) {
                if (GetId(List[i]) == id) {
                    return new Some<TElement>(List[i]);
                }
            }

            return new None<TElement>();
        }

        public virtual Option<TElement> SafeGetById(long id) {
            if (IsInvalid()) {
                return new None<TElement>();
            }

            for (var i = 0; i < List.Count; i++) {
                if (GetId(List[i]) == id) {
                    return new Some<TElement>(List[i]);
                }
            }

            return new None<TElement>();
        }
    }
}
