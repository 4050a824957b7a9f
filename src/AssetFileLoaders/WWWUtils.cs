/*
 * Downloads a URL as a coroutine with Unity's WWW class, then passes the bytes to onDownload, or
 * calls onFailed on a stall timeout or a reported error. Each finishing path disposes the request
 * and calls exactly one of the two callbacks.
 */
using System;
using System.Collections;
using UnityEngine;

namespace AssetFileLoaders
{
    public class WWWUtils
    {
        public const float DefaultTimeOut = 10;

        /// <summary>
        /// WWWクラスを使ったファイルダウンロード
        /// </summary>
        public static IEnumerator WWWDownload(string downloadURL, Action<byte[]> onDownload, Action onFailed, float timeout = DefaultTimeOut)
        {
            Debug.LogFormat("#WWW# Start download: {0}", downloadURL);
            var www = new WWW(downloadURL);
            float beforeProgress = 0f;
            // The stall clock restarts whenever progress rises from one frame to the next, and
            // timeout counts Time.time seconds since the last rise. With timeout 10 and progress
            // stuck at 0.4 since t=5, the download fails on the first frame after t=15.
            float stopDownloadTime = Time.time;

            while (www.isDone == false)
            {
                if (beforeProgress < www.progress)
                {
                    stopDownloadTime = Time.time;
                }
                else
                {
                    // 前のフレームより進捗が進んでおらず、停止しっぱなしの場合は時間をチェックする
                    if (Time.time - stopDownloadTime > timeout)
                    {
                        Debug.LogErrorFormat("#WWW# download time out: {0}", downloadURL);
                        www.Dispose();
                        www = null;
                        onFailed.SafeCall();
                        yield break;
                    }
                }

                beforeProgress = www.progress;
                yield return null;
            }

            // A finished request can still carry error text; any non-empty error counts as failure
            // and the bytes are never read.
            if (string.IsNullOrEmpty(www.error) == false)
            {
                Debug.LogErrorFormat("#WWW# download had an error: {0} : {1} : isDone {2}", downloadURL, www.error, www.isDone);
                www.Dispose();
                www = null;
                onFailed.SafeCall();
                yield break;
            }

            Debug.LogFormat("#WWW# End download: {0}", downloadURL);

            var data = www.bytes;
            www.Dispose();
            www = null;
            onDownload.SafeCall(data);
        }
    }
}
