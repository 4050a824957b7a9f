/*
 * Queues download tasks and runs at most four at once, keyed by download URL, with all state in
 * static fields shared through the lazily created Instance. AddRequest hooks the task's events,
 * records it in holdingTasks, enqueues it and starts tasks while slots are free. A task's
 * onDownloaded removes it and fills the freed slot, while onPostpone re-queues it for retry. Once
 * the retry limit is passed, a sentinel in postponeCount stops new downloads, waits for running
 * ones, releases everything and hands control to the API error handler or the title scene.
 */
using System;                                                                   // Exception向けusing
using System.Collections;                                                       // IEnumerator向けusing
using System.Collections.Generic;                                               // Dictionary, List, HashSet向けusing

using Belretec.Common;

using UnityEngine;

namespace AssetFileLoaders
{
    public class AssetDownloadController
    {
        /// <summary>
        /// Upper bound on entries in downloadingTaskDictionary; UpdateAllTask starts no task beyond
        /// it.
        /// </summary>
        private static readonly int DownloadTaskMax = 4; // 同時起動するダウンロードタスク用コルーチンの数

        /// <summary>
        /// Twelve retries: PostponeRequest re-queues only while postponeCount is below this, and
        /// any success sets the count back to 0.
        /// </summary>
        private static readonly int PostponeCountMax = AssetDownloadController.DownloadTaskMax * 3; // 延期の限界回数

        private static int downloadTaskCount = 0; // ダウンロードタスク用コルーチンの数

        private static int postponeCount = 0; // 後でロードしなおす

        /// <summary>
        /// Stored into postponeCount as the error state; the counter otherwise only rises from 0,
        /// so -1 is never reached by counting.
        /// </summary>
        private static int HasErrorPostponeCount = -1; // エラーが発生したときに設定される。この時点でリトライは行われない。

        private static AssetDownloadController instance = null;

        // Url, Task
        private static Dictionary<string, AbstractDownloadTask> holdingTasks = new Dictionary<string, AbstractDownloadTask>();

        // ダウンロード待ちのタスク
        private static Queue<AbstractDownloadTask> waitTasks = new Queue<AbstractDownloadTask>();

        // ダウンロード中のタスク
        private static Dictionary<string, AbstractDownloadTask> downloadingTaskDictionary = new Dictionary<string, AbstractDownloadTask>();

        public static AssetDownloadController Instance
        {
            get
            {
                if (instance != null)
                {
                    return instance;
                }

                instance = new AssetDownloadController();
                return instance;
            }
        }

        /// <summary>
        /// ロードリクエストをリセットする
        /// </summary>
        public void ResetRequests()
        {
            // Setting postponeCount to 0 also clears the error state, which is what lets downloads
            // start again after recovery.
            postponeCount = 0;
            downloadTaskCount = 0;
            holdingTasks.Clear();
            waitTasks.Clear();
            downloadingTaskDictionary.Clear();
        }

        /// <summary>
        /// ロードリクエストを追加する
        /// </summary>
        /// <Param name="task">The abstract download task.</Param>
        public bool AddRequest(AbstractDownloadTask task)
        {
            string downloadingPath = task.DownloadingURL;
            // Duplicates are found by URL; a second task for a held URL is rejected with false and
            // its events are never hooked.
            if (holdingTasks.ContainsKey(downloadingPath))
            {
                Debug.LogWarningFormat("#AssetBundle# Dupulicate download: {0}.", downloadingPath);
                return false;
            }
            // Events are hooked before UpdateAllTask, because RawDataDownloadTask.FireDownload can
            // report Downloaded synchronously inside that call.
            SetEvent(task);
            holdingTasks.Add(downloadingPath, task);
            waitTasks.Enqueue(task);

            UpdateAllTask();
            // bundle to downloading
            return true;
        }

        public void SetEvent(AbstractDownloadTask task)
        {
            task.onDownloaded += OnDownloaded;
            task.onPostPone += OnPostpone;
        }

        /// <summary>
        /// AssetBundle解放
        /// ロード関係をリセットした上でロード済みのアセットバンドルを全て解放する
        /// </summary>
        public void ForeceRelease()
        {
            // Calls ForceRelease on every held task, waiting or running; postponeCount is left
            // unchanged.
            foreach (var element in holdingTasks)
            {
                element.Value.ForceRelease();
            }

            holdingTasks.Clear();
            waitTasks.Clear();
            downloadingTaskDictionary.Clear();
        }

        /// <summary>
        /// 同時起動数に従ってダウンロードタスク（コルーチン）を起動する
        /// </summary>
        private void UpdateAllTask()
        {
            // Starts one task per NextDownload call until four run, the queue empties or the error
            // state is set. Example: three running and five waiting starts one more, then stops at
            // four.
            while (downloadingTaskDictionary.Count < DownloadTaskMax)
            {
                if (!NextDownload())
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 次にダウンロードすべきものを取得。
        /// 待ちタスクを取り出せたらtrue、エラー中か待ちタスクが無いならfalse
        /// </summary>
        private bool NextDownload()
        {
            if (postponeCount == HasErrorPostponeCount)
            {
                return false;
            }

            if (waitTasks.Count > 0)
            {
                var task = waitTasks.Dequeue();

                var downloadingPath = task.DownloadingURL;

                // A URL that is already running is dropped from the queue without a second start;
                // returning true lets the loop try the next one.
                if (downloadingTaskDictionary.ContainsKey(downloadingPath))
                {
                    Debug.LogWarningFormat("#AssetBundle# Dupulicate download: {0}.", downloadingPath);
                    return true;
                }

                downloadingTaskDictionary.Add(downloadingPath, task);

                task.FireDownload();
                return true;
            }

            return false;
        }

        /// <summary>
        /// 正常にAssetBundleがダウンロード出来た場合
        /// </summary>
        private void DownloadedRequest(string url)
        {
            // Removing from both maps frees the slot and lets the same URL be requested again.
            downloadingTaskDictionary.Remove(url);
            holdingTasks.Remove(url);
            UpdateAllTask();
        }

        /// <summary>
        /// ダウンロード先送り
        /// キューへの再登録が終わり次第、空いていれば次のダウンロードスタート
        /// </summary>
        private void PostponeRequest(string url)
        {
            // The slot is freed whatever follows, so WaitAllDownload can see the running count
            // reach zero.
            downloadingTaskDictionary.Remove(url);

            AbstractDownloadTask task;

            // A retry needs no error yet, fewer than twelve retries since the last success, and
            // the task still held; a task cleared by ForeceRelease or ResetRequests goes to the
            // else branch.
            if (!HasError && postponeCount < PostponeCountMax && holdingTasks.TryGetValue(url, out task))
            {
                task.SetRetry();
                waitTasks.Enqueue(task);

                postponeCount++;

                UpdateAllTask();
            }
            else
            {
                Debug.LogErrorFormat("cannot postpone request: {0}", url);
                // Only the first failure starts recovery; later ones while in the error state just
                // log.
                if (postponeCount != HasErrorPostponeCount)
                {
                    postponeCount = HasErrorPostponeCount;
                    Debug.LogErrorFormat("postponed downloading over {0}", PostponeCountMax);
                    // Recovery waits until nothing runs, then clears queues and counters,
                    // force-releases the loader's caches, and calls the API error handler or
                    // forces the title scene when none is set.
                    OneSceneSingletonMonoBehaviour<AssetDownloadManager>.Instance.StartCoroutine(this.WaitAllDownload(() =>
                    {
                        this.ForeceRelease();
                        this.ResetRequests();
                        OneSceneSingletonMonoBehaviour<AssetDownloadManager>.Instance.AssetBundleLoader.ForceReleaseAllCache();

                        var handler = Belretec.Network.NetworkMaster.Instance.APIErrorHandler;
                        if (handler == null)
                        {
                            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.ForceReplaceScene(ScenePath.Title, null, null, null);
                        }
                        else
                        {
                            handler.OnAssetDownloadError();
                        }
                    }));
                }
            }
        }

        private IEnumerator WaitAllDownload(Action onFinished)
        {
            // Polls each frame; ends only when every running task has reported back, since each
            // report removes it from downloadingTaskDictionary.
            while (downloadingTaskDictionary.Count > 0)
            {
                yield return null;
            }
            onFinished.SafeCall();
        }

        public bool HasError
        {
            get
            {
                return postponeCount == HasErrorPostponeCount;
            }
        }

        public void OnDownloaded(AbstractDownloadTask sender)
        {
            // A success arriving in the error state goes to PostponeRequest, which frees the slot
            // but keeps the task in holdingTasks so recovery force-releases it.
            if (postponeCount == HasErrorPostponeCount)
            {
                PostponeRequest(sender.DownloadingURL);
                return;
            }

            postponeCount = 0; // 先送りを戻す
            DownloadedRequest(sender.DownloadingURL);
        }

        public void OnPostpone(AbstractDownloadTask sender)
        {
            PostponeRequest(sender.DownloadingURL);
        }
    }
}
