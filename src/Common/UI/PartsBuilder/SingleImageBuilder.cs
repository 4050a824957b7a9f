/*
 * Binds the base class's colour and image-loading helpers to the one public image field, so
 * subclasses pass only a colour, or a path and an active flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.PartsBuilder
{
    public class SingleImageBuilder: BuilderBase
    {
        public Image image;

        public void SetColor(Color color)
        {
            SetColor(image, color);
        }

        protected void LoadImage(string path, bool active = true)
        {
            LoadImage(image, path, active);
        }

        protected IEnumerator LoadImageAsync(string path, bool active = true)
        { 
            return LoadImageAsync(image, path, active); 
        }
    }
}
