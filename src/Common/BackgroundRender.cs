/*
 * Renders a sprite, with an optional tinted overlay image, through its own camera into a
 * RenderTexture, which a material created in code displays; the object then switches itself off
 * after the render. Awake creates the texture and material, and Start points the camera at the
 * texture. Init sizes the texture from a sprite, while Rerender redraws with the sprite already
 * set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common
{
    [RequireComponent(typeof(Camera))]
    public class BackgroundRender : MonoBehaviour
    {
        [SerializeField] private Camera renderCamera;
        [SerializeField] private Image baseImage;
        [SerializeField] private Image overlayImage;
        [SerializeField] private CanvasScaler canvasScaler;

        public RenderTexture texture { get; private set; }
        public Material material { get; private set; }

        private bool renderOk;
        private bool waitingForRendering;

        public void Init(Sprite baseSprite)
        {
            Render(baseSprite, null);
        }

        public void Init(Sprite baseSprite, Color color)
        {
            Render(baseSprite, color);
        }

        /// <summary>
        /// 背景テクスチャを更新する。
        /// Initを先に使う必要あり
        /// </summary>
        public void Rerender()
        {
            Render(null, null);
        }

        /// <summary>
        /// 背景テクスチャを更新する。
        /// Initを先に使う必要あり
        /// </summary>
        public void Rerender(Color color)
        {
            Render(null, color);
        }

        /// <summary>
        /// A null sprite keeps the current sprite and texture size, and a null color hides the
        /// overlay. The object is activated before the manual Camera.Render so the camera is
        /// active, and waitingForRendering makes OnPostRender skip switching it off once.
        /// </summary>
        private void Render(Sprite baseSprite, Color? color)
        {
            if (baseSprite != null)
            {
                SetBaseSprite(baseSprite);
            }

            if (color.HasValue)
            {
                SetOverlayColor(color.Value);
            }
            else
            {
                overlayImage.gameObject.SetActive(false);
            }

            gameObject.SetActive(true);
            renderCamera.Render();
            waitingForRendering = true;
        }

        private void SetOverlayColor(Color color)
        {
            overlayImage.gameObject.SetActive(true);
            overlayImage.color = color;
        }

        private void SetBaseSprite(Sprite baseSprite)
        {
            baseImage.sprite = baseSprite;
            canvasScaler.referenceResolution = baseSprite.rect.size;
            // The texture is released before its size changes so it can be resized. Sizes are the
            // sprite rect floored, so 1280.6 × 720 becomes 1280 × 720.
            texture.Release();
            texture.width = Mathf.FloorToInt(baseSprite.rect.width);
            texture.height = Mathf.FloorToInt(baseSprite.rect.height);
            texture.enableRandomWrite = false;
            material.mainTexture = texture;
        }

        private void Awake()
        {
            if (renderCamera == null)
            {
                renderCamera = GetComponent<Camera>();
            }

            texture = new RenderTexture(0, 0, 0, RenderTextureFormat.ARGB32);
            material = new Material(Shader.Find(@"UI/Unlit/Transparent"));
        }

        private IEnumerator Start()
        {
            renderCamera.targetTexture = texture;
            yield return null;
            yield return new WaitForEndOfFrame();
            renderOk = true;
        }

        /// <summary>
        /// The first post-render after a Render request only clears the flag; a later one switches
        /// the object off, but only once Start has set renderOk at the end of its second frame.
        /// </summary>
        private void OnPostRender()
        {
            if (waitingForRendering)
            {
                waitingForRendering = false;
                return;
            }
            if (renderOk)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Texture and material are created in code, so they are destroyed together with the
        /// component.
        /// </summary>
        private void OnDestroy()
        {
            Destroy(texture);
            Destroy(material);
        }
    }
}
