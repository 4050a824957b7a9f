/*
 * Bundles the outcome of one draw: the server response, the category and gacha IDs, and the
 * encycropediaBeforeDraw list. The result state reads rewardInfo.treasureInfos from the response
 * to fill its window, and the constructor stores the list reference as given rather than copying
 * it.
 */
using System.Collections.Generic;
using Belretec.Network.API.Models.Responses;
using UnityEngine;

namespace Belretec.Summon
{
    /// <summary>召喚の繰り返しを行う時に、引数に使用していたオブジェクト。</summary>
    public class SummonResult
    {
        public DrawGachaResponseInfo drawGachaResponseInfo;
        public List<long> encycropediaBeforeDraw;
        public long gachaCategoryId;
        public long gachaId;

        public SummonResult(long gachaCategoryId, long gachaId,
           DrawGachaResponseInfo drawGachaResponseInfo,
           List<long> encycropediaBeforeDraw)
        {
            this.drawGachaResponseInfo = drawGachaResponseInfo;
            this.encycropediaBeforeDraw = encycropediaBeforeDraw;
            this.gachaCategoryId = gachaCategoryId;
            this.gachaId = gachaId;
        }
    }
}
