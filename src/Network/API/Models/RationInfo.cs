/*
 * Computes the ration count at a given moment from the stored base amount and the time that base
 * was saved.
 */
using System;
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;


namespace Belretec.Network.API.Models
{
    [InfoType("RationInfo")]
    public class RationInfo : InfoBase
    {
        /// <summary>
        /// ベースとなる食料数.
        /// </summary>
        public int                   baseQuantity;

        /// <summary>
        /// ベースの食料数が保存された時刻.
        /// </summary>
        public DateTime              lastProduced;

        public RationInfo()
        {
        }

        public RationInfo(int                   baseQuantity,
                          DateTime              lastProduced)
        {
            this.baseQuantity = baseQuantity;
            this.lastProduced = lastProduced;
        }

        public override string ToString()
        {
            return "RationInfo ( " +
                       "baseQuantity: " + this.baseQuantity + ", " +
                       "lastProduced: " + this.lastProduced + ")";
        }

        /// <summary>
        /// 現在の食料数.
        /// 同期していない場合は、実際とはことなる数が返ってくる可能性あり.
        /// </summary>
        public int GetCurrentQuantity(DateTime time) {
            // A base already at or above 10000 comes back unchanged, so it can stay above the cap
            // and does not grow.
            if (10000 <= this.baseQuantity) {
                return this.baseQuantity;
            }
            // Accrues 10000 per 8 hours, which is 1250 per hour, rounded down. Base 2000 after 1
            // hour gives 3250, while after 8 hours the result of 12000 is clipped to 10000. A time
            // earlier than lastProduced makes the added term negative.
            int expected = this.baseQuantity + Mathf.FloorToInt((float)(time - this.lastProduced).TotalSeconds * 10000 / (8 * 3600f));
            return Mathf.Min(expected, 10000);
        }
    }
}
