/*
 * Fills the ration, gold and gem counters from the cached user status when the component starts. A
 * missing counter reference only logs an error, so the other counters still build.
 */
using System;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Network.API.Models.Responses;
using UnityEngine;

namespace Belretec.Treasure.UI
{
    public class TreasureBarBuilder : MonoBehaviour
    {
        public RationValue rationValue;
        public GoldValue goldValue;
        public GemValue gemValue;

        private void Start()
        {
            UserStatusCache.Instance.UnsafeGet((info) =>
            {
                Build(info);
            });
        }

        void Build(UserStatusResponseInfo info)
        {
            if (rationValue != null)
            {
                // Ration is read by enum and passed with a fixed second argument of 10000, whereas
                // gold and gem read dedicated fields.
                rationValue.SetRation(info.userStatusInfo.userTreasureInfo.GetByEnum(Common.Enum.TreasureEnum.Ration), 10000);
            }
            else
            {
                Debug.LogError("ration value object is null");
            }

            if(goldValue != null)
            {
                goldValue.SetGold(info.userStatusInfo.userTreasureInfo.gold);
            }
            else
            {
                Debug.LogError("gold value object is null");
            }

            if(gemValue != null)
            {
                gemValue.SetGem(info.userStatusInfo.userTreasureInfo.gem);
            }
            else
            {
                Debug.LogError("gem value object is null");
            }
        }
    }
}
