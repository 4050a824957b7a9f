/*
 * Lays out a horizontal row of bench slots for upgrade materials. Init first grows the pooled
 * itemList until it has at least maxTileCount slots, then fills the slots by index: the first ids
 * go to filled slots, the remaining slots up to maxTileCount show blanks, and surplus pooled slots
 * are parked at IslandConstants.InvisiblePosition. Slot size follows the bench's own rect height,
 * and GetItemPosition spreads the slots symmetrically around the bench's local origin.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Island.UI.TileUpgrade
{
    /// <summary>
    /// 覚醒用素材を並べる場所
    /// </summary>
    public class TileUpgradeBench : MonoBehaviour
    {
        [SerializeField]
        private TileUpgradeBenchItem tileUpgradeBenchItemPrefab;

        /// <summary>
        /// Gap between slots when the bench is wide enough; GetItemPosition reduces it or drops it
        /// to zero when it is not.
        /// </summary>
        [SerializeField] private float preferedInterval = 12.0f;

        /// <summary>
        /// This class only adds to the list, so a later Init with a smaller count reuses the pool
        /// and hides the extra slots instead of destroying them.
        /// </summary>
        private List<TileUpgradeBenchItem> itemList = new List<TileUpgradeBenchItem>();

        private float ThumbnailSize => (this.transform as RectTransform).rect.height;
        private float MaxWidth => (this.transform as RectTransform).rect.width;

        /// <summary>
        /// ビューを初期化する
        /// </summary>
        /// <param name="maxTileCount">素材につかうことのできる島の数</param>
        /// <param name="ownedTileIds">素材のowndTileIdのリスト</param>
        public void Init(int maxTileCount, List<long> ownedTileIds)
        {
            FillItemList(maxTileCount);
            InitItems(maxTileCount, ownedTileIds);
        }

        /// <summary>
        /// itemListがmaxTileCount個になるようにitemを追加する
        /// </summary>
        /// <param name="maxTileCount">素材につかうことのできる島の数</param>
        private void FillItemList(int maxTileCount)
        {
            while (itemList.Count < maxTileCount)
            {
                var newItem = Instantiate(tileUpgradeBenchItemPrefab);
                newItem.transform.SetParent(this.transform, false);

                var newItemRectTransform = newItem.transform as RectTransform;
                // Each slot is a square whose side equals the bench height at the time the slot is
                // created.
                newItemRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ThumbnailSize);
                newItemRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ThumbnailSize);

                itemList.Add(newItem);
            }
        }

        /// <summary>
        /// TileUpgradeBenchItemの各項目に素材のownedTileIdの情報を渡す
        /// </summary>
        /// <param name="maxTileCount">素材につかうことのできる島の数</param>
        /// <param name="ownedTileIds">素材のownedTileIdのリスト</param>
        private void InitItems(int maxTileCount, List<long> ownedTileIds)
        {
            for (var i = 0; i < itemList.Count; ++i)
            {
                // Ids map to slots by index; slots past the end of the id list but below
                // maxTileCount are shown empty.
                if (i < ownedTileIds.Count)
                {
                    itemList[i].Init(Elrezo.Option<long>.Some(ownedTileIds[i]));
                    itemList[i].transform.localPosition = GetItemPosition(i, maxTileCount);
                }
                else if (i < maxTileCount)
                {
                    itemList[i].transform.localPosition = GetItemPosition(i, maxTileCount);
                    itemList[i].Init(Elrezo.Option<long>.None());
                }
                else
                {
                    itemList[i].transform.localPosition = IslandConstants.InvisiblePosition;
                }
            }
        }

        /// <summary>
        /// bench上のitemの座標を計算する
        /// </summary>
        /// <param name="index">itemの添え字</param>
        /// <param name="max">素材の数</param>
        private Vector3 GetItemPosition(int index, int max)
        {
            var indexAsFloat = index;
            var maxAsFloat = max;
            float interval;

            // When the thumbnails alone are wider than the bench, they get no gap and the row
            // extends past the bench edges; a single slot also gets no gap.
            if (maxAsFloat * ThumbnailSize > MaxWidth || max == 1)
            {
                interval = 0;
            }
            else if (maxAsFloat * ThumbnailSize + (maxAsFloat - 1.0f) * preferedInterval > MaxWidth)
            {
                // The gap shrinks so the row exactly fills the width. Example: height 100, width
                // 520, preferred 12, five slots: 500 + 4 * 12 = 548 exceeds 520, so the gap is
                // (520 - 500) / 4 = 5.
                interval = (MaxWidth - maxAsFloat * ThumbnailSize) / (maxAsFloat - 1.0f);
            }
            else
            {
                interval = preferedInterval;
            }
            
            // Centering uses the gap chosen above, whether preferred, reduced or set to zero.
            var totalWidth
                = maxAsFloat * ThumbnailSize + (maxAsFloat - 1.0f) * interval;

            var centerRatio = (indexAsFloat + 0.5f);

            // Slot centre is half a thumbnail plus the whole thumbnails and gaps before it;
            // subtracting half the total width centres the row. Example: height 100, gap 12, four
            // slots: total 436, slot 0 sits at 50 - 218 = -168 and slot 3 at 386 - 218 = 168.
            var localPositionX
                = ThumbnailSize * centerRatio + interval * indexAsFloat;

            return new Vector3(localPositionX - totalWidth / 2, 0, 0);
        }
    }
}
