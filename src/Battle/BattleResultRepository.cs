/*
 * Keeps battle result data for the result screen: the result model, a new-card detector, captain
 * status lists and a before/after pair of owned cards for each unit color. SetBeforeCaptains must
 * run first to seed the map with the cards from before the battle. UpdateAfterCaptain then matches
 * cards from after the battle by id and fills in their after side.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Network.API.Models;
using UnityEngine;
using System.Linq;
using Belretec.Common.Cache;

namespace Belretec.Battle
{
    public class BattleResultRepository : BattleSingletonMonoBehaviour<BattleResultRepository>, IAutoCreate
    {
        // バトル結果を保持する
        BattleResultModel resultModel;
        public BattleResultModel ResultModel
        {
            get { return resultModel; }
            set { resultModel = value; }
        }

        // 現世代で取得した新規カード判定ツール
        public NewCardDetector newCardDetector = new NewCardDetector();

        // 戦士の隊長のビフォアアフターを取得する用。
        // LeaderDataはStatusInfoからビフォアアフターを比較する必要があるので必要なリスト群
        List<CaptainStatusInfo> captainStatusList;
        public List<CaptainStatusInfo> CaptainStatusList
        {
            get { return captainStatusList; }
            set { captainStatusList = value; }
        }

        // 戦士 隊長取得 (MyData / LeaderData / Battle が必要)
        // MyData.sortieListのUnitColorだけを先にもってくる
        Dictionary<UnitColor, BattleResultCaptain> resultCaptains;
        public Dictionary<UnitColor, BattleResultCaptain> ResultCaptains
        {
            get { return resultCaptains; }
            set { resultCaptains = value; }
        }

        public void SetBeforeCaptains(Dictionary<UnitColor, OwnedCardInfo> dic)
        {
            // Replaces any previous map, and every entry starts with after set to null until
            // UpdateAfterCaptain matches it.
            resultCaptains = dic.ToDictionary(item => item.Key, item => new BattleResultCaptain(item.Value, null));
        }

        public void UpdateAfterCaptain(List<OwnedCardInfo> afterList)
        {
            // A card whose id matches no before card is ignored. If several colors hold the same
            // id, only the first match found is updated.
            foreach(var after in afterList)
            {
                resultCaptains
                    .FirstOpt(result => result.Value.before.id == after.id)
                    .Foreach(result =>
                    {
                        resultCaptains[result.Key] = new BattleResultCaptain(result.Value.before, after);
                    });
            }
        }
    }

    // リザルト取得したカードにそれぞれのstatusをくっつけたクラス
    public class BattleResultCaptain
    {
        public OwnedCardInfo before;
        public OwnedCardInfo after;

        protected BattleResultCaptain() { }

        /// <summary>
        /// after stays null for a captain that had no card matched after the battle.
        /// </summary>
        public BattleResultCaptain(OwnedCardInfo before, OwnedCardInfo after)
        {
            this.before = before;
            this.after = after;
        }
    }
}
