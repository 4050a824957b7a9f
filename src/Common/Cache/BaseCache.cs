/*
 * Self-typed singleton cache for one server response: Instance creates the concrete TCache once
 * and registers it with CacheCleaner, and the constructor reads expiry attributes to decide how
 * long data stays fresh. Data arrives through ForceUpdateCache (a coroutine around GetAPI),
 * through the request built by UpdateCacheRequest, or through Set. Each success stores info, sets
 * isSynchronized, clears isDirty, recomputes expiredTime and calls AfterUpdate, the hook
 * subclasses use to build indexes. Readers choose between fresh-only access (Get, UpdateCache) and
 * access that tolerates stale data (SafeGet).
 */
using System;
using Belretec.Common.UI;
using Belretec.Network;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrezo;
using Elrezo.Concurrent;

namespace Belretec.Common.Cache
{
    /// <summary>
    /// 常に有効期限切れは発生しないことを表すため、ExpireのPolicyに、NoExpireを加えておく。
    /// </summary>
    [NoExpire]
    public abstract class BaseCache<TCache, TInfo>
        : Cleanable
            where TCache : BaseCache<TCache, TInfo>, new()
            where TInfo : class
    {
        /// <summary>
        /// Created lazily on first access and registered with CacheCleaner at that moment; the
        /// new() constraint requires TCache to have a public parameterless constructor.
        /// </summary>
        private static TCache instance;
        public static TCache Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TCache();
                    CacheCleaner.Add(instance);
                }

                return instance;
            }
        }

        /// <summary> 通信データ </summary>
        protected TInfo info;

        /// <summary> 最後に通信同期した時刻 </summary>
        protected DateTime lastSynchronizedTime;

        /// <summary> 有効期限切れにならないかどうか </summary>
        protected bool isPermanent;

        /// <summary> 現在の通信同期状態 (現在通信同期中) </summary>
        protected bool isSynchronized = false;

        /// <summary> 無効化操作が入っている状態 </summary>
        protected bool isDirty;

        /// <summary> 有効期限(キャッシュされる終了日時) </summary>
        protected DateTime expiredTime = DateTime.MinValue;

        /// <summary> 有効期限切れ検出に必要な有効ポリシーのリスト。O(expirationPolicies.Count)でチェックされる </summary>
        protected List<ExpirationPolicy> expirationPolicies = new List<ExpirationPolicy>();

        /// <summary>
        /// Defaults to true; in this class it is read only by ForceUpdateCache's wait loop.
        /// </summary>
        protected bool needWaitSync = true;

        protected BaseCache()
        {
            BuildPolicies(); // ポリシーを構築
        }

        /// <summary>
        /// 通信同期がされている状態 (通信同期中ではない)
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return isSynchronized;
            }
        }

        /// <summary>
        /// 有効期限切れかどうか
        /// </summary>
        public bool IsExpired
        {
            get
            {
                // Expired when expiredTime is at or before now. Because expiredTime starts at
                // DateTime.MinValue, a non-permanent cache counts as expired until its first
                // successful update.
                return isPermanent ? false : expiredTime.CompareTo(DateTime.Now) <= 0;
            }
        }

        /// <summary>
        /// 無効化操作が入っているかどうか
        /// </summary>
        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }
        }

        /// <summary>
        /// キャッシュ更新時、非同期で行うか(同期するか)
        /// </summary>
        public bool NeedWaitSync
        {
            get { return needWaitSync; }
            set { needWaitSync = value; }
        }

        /// <summary>
        /// キャッシュ情報が無効(未取得)かどうか
        /// </summary>
        public virtual bool IsInvalid()
        {
            return info == null;
        }

        /// <summary>
        /// 同期が必要かどうか(このメソッドはキャッシュ読み込みはしない)
        /// </summary>
        /// <returns>true:必要,false:不要(キャッシュは最新)</returns>
        public virtual bool IsNeedSync()
        {
            // Any one of three conditions forces a refetch: no data is held, the expiry has
            // passed, or CleanCache has marked the cache dirty.
            return IsInvalid() || IsExpired || IsDirty;
        }

        /// <summary>
        /// ポリシーを構築
        /// </summary>
        private void BuildPolicies()
        {
            // Policies come from the runtime type, and the nearest type in the hierarchy that
            // carries any policy supplies all of them; attributes on its base classes are then
            // ignored.
            var policies = GetPolicy(this.GetType());

            if (!policies.IsNullOrEmpty())
            {
                // NoExpire の指定があったら価値管理終わり
                if (policies.Exists(p => p is NoExpireAttribute))
                {
                    isPermanent = true;
                }
                else
                {
                    expirationPolicies.AddRange(policies);
                }
            }
        }

        /// <summary>
        /// 階層を遡りながら,有効期限ポリシーを探す。（有効なポリシーが見つけられた時点で探すのを終了し、ポリシーのリストを返す）
        /// </summary>
        /// <param name="c">探している階層の型</param>
        /// <returns>policies</returns>
        private List<ExpirationPolicy> GetPolicy(Type c)
        {
            // 指定した型に付いているポリシーを列挙
            var attrs = c.GetCustomAttributes(false);
            var attrs2 = attrs.Where(attr => attr is ExpirationPolicy);
            var policies = attrs2.Select(attr => attr as ExpirationPolicy).ToList();

            // policy があったら、ここで終了
            if (policies.Count > 0)
            {
                return policies;
            }

            // この基底は NoExpire になっているので、スキップすることはない。
            if (c == typeof(BaseCache<TCache, TInfo>))
            {
                // Fallback for the base type itself, matching its NoExpire attribute, so the
                // recursion always ends here.
                var policies2 = new List<ExpirationPolicy>();
                policies2.Add(new NoExpireAttribute());

                return policies2;
            }

            // Otherwise the search moves to the parent; a DictionaryCache subclass without
            // attributes is checked first, then DictionaryCache, then BaseCache, which yields
            // NoExpire.
            return GetPolicy(c.BaseType);
        }

        /// <summary>
        /// 有効期限切れ日時を更新（有効ポリシーから判断した、一番最初に終了するものが有効）
        /// </summary>
        /// <param name="now">基準時間（通常は現在ローカル時刻)</param>
        protected virtual void UpdateExpiredTime(DateTime now)
        {
            if (isPermanent)
            {
                return;
            }

            // Each policy's next expiry from now is computed and the results are sorted earliest
            // first. The first one for which After(expiredTime) holds becomes the new expiredTime;
            // if none holds, the old value stays. With a one-hour policy and now at 10:00, the
            // only candidate is 11:00.
            var expiredTimes = expirationPolicies
                .Select(policy => policy.GetExpireDate(now))
                .OrderBy(d => d);

            var minExpireTime = expiredTimes.FirstOpt(d => d.After(expiredTime));

            if (minExpireTime.IsDefined)
            {
                expiredTime = minExpireTime.Get();
            }
        }

        public void CleanCache()
        {
            IsDirty = true;
        }

        /// <summary>
        /// キャッシュの更新が必要な場合は、その通信情報を返す。
        /// </summary>
        /// <returns></returns>
        public RequestInfoBase UpdateCacheRequest()
        {
            // Returns null when nothing needs syncing, when not logged in, or when the subclass
            // builds no request, which is the default MakeRequestInfo. Otherwise the caller sends
            // the request, and its success handler applies the same state updates as Set.
            if (IsNeedSync() && NetworkMaster.Instance.IsLogin)
            {
                var requestInfo = MakeRequestInfo();
                if (requestInfo == null)
                {
                    return null;
                }

                return requestInfo.OnSuccess(result =>
                {
                    this.info = result;
                    isSynchronized = true;
                    isDirty = false;
                    UpdateExpiredTime(DateTime.Now);
                    AfterUpdate();
                });
            }

            return null;
        }

        protected virtual RequestInfoBase<TInfo> MakeRequestInfo()
        {
            return null;
        }

        protected virtual void AfterUpdate()
        {
        }

        /// <summary>
        /// 必要ならキャッシュ情報を更新する。
        /// </summary>
        /// <returns>更新完了待ちコルーチン</returns>
        public virtual IEnumerator UpdateCache(Action<TInfo> callback = null)
        {
            // Refetches only when IsNeedSync is true; otherwise the callback receives the cached
            // info at once, inside this call.
            if (IsNeedSync())
            {
                isSynchronized = false;
                yield return CoroutineRunner.Instance.SafeStartCoroutine(ForceUpdateCache(callback));
            }
            else
            {
                callback.SafeCall(info);
            }
        }

        /// <summary>
        /// 強制的に、キャッシュ情報を更新する。
        /// </summary>
        /// <returns>更新完了待ちコルーチン</returns>
        public virtual IEnumerator ForceUpdateCache(Action<TInfo> callback = null)
        {
            UnityEngine.Debug.Log("update cache of " + typeof(TCache));

            isSynchronized = false;

            // When logged out, the callback receives whatever info is held, possibly null, and the
            // cache stays unsynchronized.
            if (!NetworkMaster.Instance.IsLogin)
            {
                callback.SafeCall(info);
                yield break;
            }
            var future = GetAPI();

            // With no future, the coroutine ends without calling the callback.
            if (future == null) {
                yield break;
            }
            var failed = false;
            yield return
            CoroutineRunner.Instance.SafeDoOnNextFrame(
                future.CoComplete(result =>
                {
                    // On failure, info keeps its old value and the callback is not called; only
                    // the failed flag is set, which ends the wait loop below.
                    if (result.Success)
                    {
                        info = result.Result;
                        isSynchronized = true;
                        isDirty = false;
                        UpdateExpiredTime(DateTime.Now);
                        AfterUpdate();
                        if (callback != null)
                        {
                            callback.Invoke(info);
                        }
                    }
                    else
                    {
                        failed = true;
                    }
                })
            );

            // With needWaitSync set, this waits until an update succeeds or this fetch fails.
            if (needWaitSync)
            {
                while (!isSynchronized && !failed)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// キャッシュを更新していることを保証せず、キャッシュを返す
        /// </summary>
        /// <param name="callback"></param>
        public void UnsafeGet(Action<TInfo> callback)
        {
            // When logged out, the current info is delivered on the next frame without any
            // refetch, even if it is stale.
            if (!NetworkMaster.Instance.IsLogin)
            {
                CoroutineRunner.Instance.SafeDoOnNextFrame(() => callback.SafeCall(info));
                return;
            }

            // When a sync is needed, the old info is dropped first, so a failed refetch leaves
            // SafeGet and IsInvalid seeing no data; the callback then runs only if the refetch
            // succeeds.
            if (IsNeedSync())
            {
                info = null;
                isSynchronized = false;
                CoroutineRunner.Instance.SafeStartCoroutine(ForceUpdateCache(callback));
            }
            else
            {
                CoroutineRunner.Instance.SafeDoOnNextFrame(() =>
                {
                    if (callback != null)
                    {
                        callback.Invoke(info);
                    }
                });
            }
        }

        /// <summary>
        /// 必要なデータがあるかどうかを確認して、Some, Noneを返す
        /// </summary>
        public Option<TInfo> Get()
        {
            // A miss also clears isSynchronized but starts no fetch, so the caller must run
            // UpdateCache or ForceUpdateCache.
            if (IsNeedSync())
            {
                isSynchronized = false;
                return new None<TInfo>();
            }

            return new Some<TInfo>(info);
        }

        /// <summary> infoがnullならnoneを返す(有効期限切れ以外) </summary>
        /// <returns>Someのオブジェクトが入っているオプショナル型</returns>
        public Option<TInfo> SafeGet()
        {
            // Ignores expiry and dirtiness: any held info is returned, even when stale.
            if (info == null)
            {
                isSynchronized = false;
                return new None<TInfo>();
            }

            return new Some<TInfo>(info);
        }

        /// <summary>
        /// 強制的にキャッシュを作る
        /// </summary>
        public void Set(TInfo info)
        {
            // Applies data the same way a successful fetch does, including the expiry update and
            // AfterUpdate.
            this.info = info;
            isSynchronized = true;
            isDirty = false;
            UpdateExpiredTime(DateTime.Now);
            AfterUpdate();
        }

        public abstract Future<TInfo> GetAPI();

    }
}
