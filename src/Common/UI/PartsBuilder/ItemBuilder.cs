/*
 * Shows one item type. Build resolves the type from ItemStorage through Init, then fills the name,
 * icon, frame colours, owned quantity and explanation, skipping any UI field that is unassigned.
 * Init and UpdateQuantity are virtual, so subclasses can change how the item is resolved or how
 * the count is drawn. The icon loads in a coroutine, so Build returns before its sprite is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Elrezo;
using Belretec.Common.Enum;
using Belretec.Common.Storage;

namespace Belretec.Common.UI.PartsBuilder
{
    public class ItemBuilder: BuilderBase<ItemType>
    {
        /// <summary>
        /// Null until the first successful Init. A later failed lookup leaves the previous value in
        /// place.
        /// </summary>
        private ItemData itemData;
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Image iconBackground;
        [SerializeField]
        private Image iconImage;
        [SerializeField]
        private Image frameImage;
        [SerializeField]
        private Text quantityText;
        [SerializeField]
        private Text explanationText;

        public override void Build(ItemType type)
        {
            Init(type);
            if ( itemData == null )
            {
                return;
            }
            if ( nameText != null )
            {
                nameText.text = itemData.name;
            }
            if ( iconImage != null )
            {
                // Runs on the CoroutineRunner singleton rather than on this component.
                CoroutineRunner.Instance.SafeStartCoroutine(LoadImageAsync(iconImage, itemData.IconImagePath), null);
            }
            // The background and frame take the colour of treasure entry 11, but only when entry 5
            // exists. Otherwise their colours stay as they were.
            Option<TreasureData> commonFrameDataOption = TreasureStorage.Instance.GetDataById(5);
            if ( commonFrameDataOption.IsDefined )
            {
                if ( iconBackground != null )
                {
                    iconBackground.color = TreasureStorage.Instance.GetDataById(11).Get().Color;
                }
                if ( frameImage != null )
                {
                    frameImage.color = TreasureStorage.Instance.GetDataById(11).Get().Color;
                }
            }
            // quantity
            UpdateQuantity();
            if ( explanationText != null )
            {
                explanationText.text = itemData.explanation;
            }
        } 

        /// <summary>
        /// Clears the texts and the icon sprite. The background and frame colours are not reset.
        /// </summary>
        public override void ReleaseResources()
        {
            if ( nameText != null )
            {
                nameText.text = string.Empty;
            }
            if ( iconImage != null )
            {
                iconImage.sprite = null;
            }
            if ( explanationText != null )
            {
                explanationText.text = string.Empty;
            }
            if ( quantityText != null )
            {
                quantityText.text = string.Empty;
            }
        }

        protected virtual void Init(ItemType type)
        {
            Option<ItemData> itemDataOption = ItemStorage.Instance.GetDataByItemType((int)type);
            if ( itemDataOption.IsEmpty )
            {
                Debug.LogError("cannot found item " + type);
                return;
            }
            itemData = itemDataOption.Get();
        }

        /// <summary>
        /// Public so the count can be refreshed without a full rebuild. It reads OwnedQuantity from
        /// the itemData set by the last successful Init.
        /// </summary>
        public virtual void UpdateQuantity()
        {
            if ( quantityText != null )
            {
                quantityText.text = itemData.OwnedQuantity.ToString();
            }
        }
    }
}
