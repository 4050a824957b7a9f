/*
 * Carries one tile's stockpile and production-time figures, as computed by IslandUtility for a
 * given moment.
 */
using UnityEngine;

namespace Belretec.Island
{
    public class StockpileResult
    {
        public int currentStockpile;
        public float maxStockpile;
        public int maxTimeToProduce;
        public int currentProducedTime;
        public int secondsToProduceFromCurrentToMax;
    }
}
