/*
 * Shows the cost of a ration supply in one of two layouts, chosen by the price's treasure type.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using Belretec.Shop.Repository;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Shop.UI.Parts
{
    /// <summary>
    /// 食料補給にかかるコストを表示する。
    /// </summary>
    public class RationSupplyCostBuilder : MonoBehaviour
    {
        [SerializeField] private GameObject mainMessageRecoverByItem;
        [SerializeField] private GameObject mainMessageRecoverByGem;
        [SerializeField] private Text gemCostText;
        [SerializeField] private ItemBuilder itemBuilder;

        public void Init(ShopProductPriceModel priceModel)
        {
            switch (priceModel.treasureType)
            {
                // An item price shows the item message, and itemBuilder draws the item from the
                // price's itemType.
                case TreasureEnum.Item:
                    mainMessageRecoverByItem.SetActive(true);
                    mainMessageRecoverByGem.SetActive(false);
                    itemBuilder.Build((ItemType)priceModel.itemType);
                    break;
                // Gem and any other type use the gem layout, with the quantity formatted with
                // thousands separators; for example, 1500 becomes 1,500.
                case TreasureEnum.Gem:
                default:
                    mainMessageRecoverByItem.SetActive(false);
                    mainMessageRecoverByGem.SetActive(true);
                    gemCostText.text = "{0:#,0}".Fmt(priceModel.quantity);
                    break;
            }
        }
    }
}
