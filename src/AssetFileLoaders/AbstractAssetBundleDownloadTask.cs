/*
 * Defines the base class for download tasks. Subclasses implement FireDownload, SetRetry and
 * IsDownloading, and report results by calling Downloaded or Postpone, which raise onDownloaded or
 * onPostPone. Calling ForceRelease while a download is running sets unloadImmediately, and after
 * that both notifications are suppressed. The asset-bundle subclass adds GetAssetBundle so callers
 * can read the loaded bundle.
 */
using Belretec.Common.Utils;
using UnityEngine;

namespace AssetFileLoaders
{
    public abstract class AbstractAssetBundleDownloadTask : AbstractDownloadTask
    {
        public abstract AssetBundle GetAssetBundle();
    }

    public abstract class AbstractDownloadTask
    {
        public event System.Action<AbstractDownloadTask> onDownloaded
        {
            // Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
            // calls cannot lose a handler while the delegate is being recombined.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                onDownloadEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                onDownloadEvent -= value;
            }
        }
        public event System.Action<AbstractDownloadTask> onPostPone
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                onPostPoneEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                onPostPoneEvent -= value;
            }
        }

        public string DownloadingPath
        {
            get { return downloadingPath; }
        }

        public string DownloadingURL
        {
            get { return downloadingURL; }
        }

        protected string downloadingPath = string.Empty;
        protected string downloadingURL = string.Empty;
        protected MonoBehaviour coroutineRunner;
        protected bool unloadImmediately = false;

        /// <summary>
        /// Has no effect on a task that is not downloading. Nothing in this class clears the flag,
        /// so a released task stops notifying its listeners.
        /// </summary>
        public virtual void ForceRelease()
        {
            if (IsDownloading)
            {
                unloadImmediately = true;
            }
        }

        protected string CreateURL(string bundlePath, Hash128 hash)
        {
            // The System.Uri constructor throws UriFormatException if URLMaker returns a relative
            // or malformed string; AbsoluteUri gives the escaped form.
            return new System.Uri(URLMaker.GetResourceURL(bundlePath, hash)).AbsoluteUri;
        }

        protected void Downloaded()
        {
            if (!unloadImmediately)
            {
                onDownloadEvent.SafeCall(this);
            }
        }

        protected void Postpone()
        {
            if (!unloadImmediately)
            {
                onPostPoneEvent.SafeCall(this);
            }
        }

        public abstract void FireDownload();
        public abstract void SetRetry();
        public abstract bool IsDownloading { get; }


        System.Action<AbstractDownloadTask> onDownloadEvent;
        System.Action<AbstractDownloadTask> onPostPoneEvent;
    }
}
