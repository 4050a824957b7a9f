/*
 * Builds the floating pick result shown over a stockpile. Init writes the quantity label, widens
 * the canvas to fit label and icon, and loads the tile's treasure icon asynchronously. Start fills
 * missing canvas references and points the canvas at the main camera. StockpileDirector calls Init
 * right after instantiating it, so Init runs before Start.
 */
using Elrezo;
using Belretec.Common;
using AssetFileLoaders;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island
{
    public class TilePickResultBuilder : MonoBehaviour
    {
        public Canvas canvas;
        public CanvasGroup canvasGroup;
        public Image treasureImage;
        public Text quantityText;

        void Start()
        {
            if (canvas == null)
            {
                canvas = GetComponent<Canvas>();
            }
            if (canvas != null)
            {
                canvas.worldCamera = Camera.main;
            }

            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
        }

        public void Init(long ownedTileId, string quantityString)
        {

            if (quantityText != null)
            {
                quantityText.text = quantityString;
            }
            else
            {
                Debug.LogError("missing quantity text");
            }

            // Because Init runs before Start when called straight after instantiation, this sizing
            // needs canvas assigned in the prefab; a preferred width of 80, scale y of 0.5 and
            // icon width of 40 give a width of 80.
            if (canvas != null)
            {
                // 数量幅を取るサイズに合わせる.
                (canvas.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, quantityText.preferredWidth * quantityText.rectTransform.localScale.y + treasureImage.rectTransform.rect.width);
            }

            var ownedTileOption = ClientTileRepository.Instance.Get(ownedTileId);
            if (ownedTileOption.IsEmpty)
            {
                Debug.Log("cannot find display tile: " + ownedTileId);
                return;
            }
            var ownedTile = ownedTileOption.Get();

            if (treasureImage != null)
            {
                // The icon stays hidden until the sprite arrives, and stays hidden if loading
                // yields nothing.
                treasureImage.enabled = false;
                StartCoroutine(AssetDownloadManager.Instance.LoadAsync<Sprite>(ownedTile.TreasureIconImagePath,
                    (spriteOption) =>
                    {
                        if (spriteOption.IsEmpty)
                        {
                            return;
                        }

                        treasureImage.sprite = spriteOption.Get();
                        treasureImage.enabled = true;
                    }));
            }
            else
            {
                Debug.LogError("missing treasure image");
            }
        }

        public void Destroy()
        {
            // Removes the whole game object, not just this component.
            Destroy(gameObject);
        }
    }
}
