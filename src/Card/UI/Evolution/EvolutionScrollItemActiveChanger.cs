/*
 * Swaps a frame sprite to show whether an evolution scroll item is selected. Start subscribes to
 * the item's Selecting event and draws the current state once, and after that each selection
 * change redraws the frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionScrollItemActiveChanger : MonoBehaviour
    {
        // 選択アイコン全体のUIの画像
        [SerializeField] private Image frameImage;
        [SerializeField] private Sprite defaultSprite;
        [SerializeField] private Sprite selectedSprite;

        [SerializeField] private EvolutionScrollItem item;
        
        public void Start()
        {
            item.Selecting += OnSelecting;
            UpdateActive(item.IsSelected);
        }

        /// <summary>
        /// 選択時
        /// </summary>
        /// <param name="isSelecting"></param>
        private void OnSelecting(bool isSelecting)
        {
            UpdateActive(isSelecting);
        }

        /// <summary>
        /// 表示を描画更新する
        /// </summary>
        /// <param name="isSelecting"></param>
        private void UpdateActive(bool isSelecting)
        {
            // False shows defaultSprite and true shows selectedSprite.
            frameImage.sprite = !isSelecting ? defaultSprite : selectedSprite;
        }
    }
}
