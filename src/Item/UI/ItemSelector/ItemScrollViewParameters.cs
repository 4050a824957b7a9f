/*
 * Layout settings for the item scroll view. RowCount adds rows when the screen, scaled to 1920
 * wide, is taller than the reference height.
 */
using UnityEngine;

namespace Belretec.Item.UI.ItemSelector
{
    /// <summary>
    /// スクロールビューの見た目に関する変更の為の値
    /// </summary>
    public class ItemScrollViewParameters
    {
        /// <summary>
        /// スクロールの幅
        /// 0ならスクリーンサイズ
        /// </summary>
        public float width;

        /// <summary>
        /// スクロールビュー下端のY座標
        /// </summary>
        public float scrollViewBottomY = 63;

        /// <summary>
        /// 最低限の並び数
        /// </summary>
        public int minimumRowCount = 3;

        private int? additionalRowCount;

        /// <summary>
        /// 追加で並べる下の数
        /// </summary>
        private int AdditionalRowCount
        {
            get
            {
                if (additionalRowCount.HasValue)
                {
                    return additionalRowCount.Value;
                }

                // Adds one row per 265 units of extra height once at least 0.75 of a row fits. At
                // 2048×1536 the height scales to 1440, (1440 − 1080) / 265 ≈ 1.36, and adding 0.25
                // floors to 1. A much wider screen gives a negative count, e.g. −1 at 2436×1125.
                // The result is cached, so later screen changes are ignored.
                float magnificationRatio = ItemScrollViewInstantiater.DefaultScreenSize.x / Screen.width;
                var resizedScreenHeight = magnificationRatio * Screen.height;

                additionalRowCount = Mathf.FloorToInt(0.25f + (resizedScreenHeight - ItemScrollViewInstantiater.DefaultScreenSize.y) / 265f);
                return additionalRowCount.Value;
            }
        }

        /// <summary>
        /// 表示される並びの数
        /// </summary>
        public int RowCount
        {
            get { return minimumRowCount + AdditionalRowCount; }
        }

        /// <summary>
        /// カードの背景を表示するか
        /// </summary>
        public bool decorationEnabled = true;
        /// <summary>
        /// スクロールバーを表示するか
        /// </summary>
        public bool scrollBarEnabled = true;
    }
}
