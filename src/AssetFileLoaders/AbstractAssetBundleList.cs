/*
 * Declares the contract for a list of asset bundle definitions. Implementations decide which
 * bundles must be fetched for a given timing, using a caller-supplied check of whether a model is
 * already at its latest version. They also cache models, queue download requests as coroutines,
 * look up download models by path and close the underlying DB. Only signatures are defined here,
 * so every behaviour comes from a subclass.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Belretec.Common;
using Belretec.Common.Utils;

using AssetFileLoaders.Models;

using Elrezo;

namespace AssetFileLoaders
{
    public abstract class AbstractAssetBundleList
    {
        /// <summary>
        /// Returning IEnumerator lets the request run as a Unity coroutine; onFailedLoad is the
        /// callback supplied for a failed load.
        /// </summary>
        public abstract IEnumerator AddDownloadRequest(string path, Action onFailedLoad);

        /// <summary>
        /// 必要なAssetBundleのリストの作成
        /// </summary>
        /// <Param name="timing">再生タイミング。FOrceで良い差分が無い場合はException</Param>
        /// <Param name="hasLatestVersion">バージョン情報をチェックする関数</Param>
        /// <returns>最新バージョン以外を返す</returns>
        public abstract List<AssetBundleModel> GetNecessaryAssets(DownloadTiming timing, Func<AssetBundleModel, bool> hasLatestVersion);

        /// <summary>
        /// AssetBundleModelのdownloadPathだけが入ったリクエストを指定したAssetBundleModelに更新する
        /// </summary>
        /// <param name="requests"></param>
        public abstract void CacheAssetBundleModels(IEnumerable<string> requests);

        /// <summary>
        /// AssetBundleModelをキャッシュする
        /// </summary>
        /// <param name="models"></param>
        public abstract void CacheAssetBundleModels(List<AssetBundleModel> models);

        /// <summary>
        /// 指定のタイミングでダウンロードの必要があるかどうかの確認
        /// </summary>
        /// <Param name="timing">再生タイミング。 FOrceで良い差分が無い場合はExceptino</Param>
        /// <Param name="hasLatestVersion">バージョン情報をチェックする関数</Param>
        public abstract bool IsNeedDownload(DownloadTiming timing, Func<AssetBundleModel, bool> hasLatestVersion);

        /// <summary>
        /// DBを閉じる
        /// </summary>
        public abstract void CloseDB();

        /// <summary>
        /// Returns an Option, so an unknown path can be reported as empty rather than as null.
        /// </summary>
        public abstract Option<DownloadModel> GetDownloadModel(string path);
    }
}
