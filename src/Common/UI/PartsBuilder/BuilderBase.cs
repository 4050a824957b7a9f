using System;
using System.Collections;
using AssetFileLoaders;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.PartsBuilder
{
    /// <summary>
    /// Shared helpers of the parts builders: images are loaded by path through the
    /// AssetDownloadManager on this builder's object.
    /// </summary>
    public abstract class PartsBuilderBehaviour : MonoBehaviour
    {
        public virtual void ReleaseResources()
        {
        }

        protected void SetColor(Graphic graphic, Color color)
        {
            if (graphic != null)
            {
                graphic.color = color;
            }
        }

        protected void LoadImage(Image image, string path, bool active = true)
        {
            StartCoroutine(LoadImageAsync(image, path, active));
        }

        /// <summary>
        /// The image keeps its old sprite when the load fails; the callback runs either way.
        /// </summary>
        protected IEnumerator LoadImageAsync(Image image, string path, bool active = true, Action callback = null)
        {
            if (image == null || string.IsNullOrEmpty(path))
            {
                callback.SafeCall();
                yield break;
            }
            yield return AssetDownloadManager.Instance.LoadAsync<Sprite>(path, spriteOpt =>
            {
                if (spriteOpt.IsDefined && image != null)
                {
                    image.sprite = spriteOpt.Get();
                    image.enabled = active;
                }
            });
            callback.SafeCall();
        }
    }

    /// <summary>
    /// Builds a part from an id; a builder that only reacts to its item leaves Build empty.
    /// </summary>
    public abstract class BuilderBase : PartsBuilderBehaviour
    {
        public virtual void Build(long id)
        {
        }
    }

    /// <summary>
    /// Builds a part from a value of T.
    /// </summary>
    public abstract class BuilderBase<T> : PartsBuilderBehaviour
    {
        public virtual void Build(T value)
        {
        }
    }
}
