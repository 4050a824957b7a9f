/*
 * Fills the ration gauges from the cached ration amount plus the quantity this supply adds.
 */
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Network.API.Models.Responses;
using Belretec.Shop.Repository;
using UnityEngine;

namespace Belretec.Shop.UI.Parts
{
    public class RationSupplyGauge : MonoBehaviour
    {
        [SerializeField] private Gauge baseGauge;
        [SerializeField] private Gauge recoverdGauge;
        [SerializeField] private CountUpText rationText;

        public void Init(ShopProductTreasureModel model)
        {
            var current = UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Ration);
            // For example, current 9500 plus quantity 1000 gives 10500: the recovered gauge is
            // capped at the fixed 10000 maximum, while the text counts up to 10500.
            var max = 10000;
            var destination = current + model.quantity;

            baseGauge.SetCurrent(current, max);
            recoverdGauge.SetDestination(Mathf.Min(destination, max), max);
            rationText.SetDestination(destination);
        }
    }
}
