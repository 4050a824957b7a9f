/*
 * Holds the outcome of one battle: result type, experience and rate gained, the reward, an
 * optional first-clear reward and per-record event-point gains. It is built directly, from a
 * multiplayer result response, or from a stage-finish response. The multiplayer path turns the
 * server's absolute event-point totals into gains by comparing them with totals recorded before
 * the battle. UpdateCache writes the owned cards of both rewards into the caches.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;

namespace Belretec.Battle
{
    // バトルリザルトが返してくる情報
    public class BattleResultModel : IOwnedCardUpdatable
    {
        public BattleResultType result;
        public BattleRewardModel reward;
        /// <summary>
        /// Stays None unless a stage-finish response carries a first-clear reward; the multiplayer
        /// constructor always sets None.
        /// </summary>
        public Option<BattleRewardModel> firstReward;
        public int addedExp;
        public bool isMultiPlayerBattle;
        /// <summary>
        /// Holds points gained in this battle, not running totals.
        /// </summary>
        public List<BattleEventRecordInfo> addedEventPoints;
        public int addedRate;
        public bool isFirstClear;

        protected BattleResultModel() { }

        /// <summary>
        /// isFirstClear is left false on this path.
        /// </summary>
        public BattleResultModel(BattleResultType result, int addedExp, int addedRate, BattleRewardModel reward, Option<BattleRewardModel> firstReward, List<BattleEventRecordInfo> addedEventPoints, bool isMultiPlayerBattle = false)
        {
            this.result = result;
            this.addedExp = addedExp;
            this.addedRate = addedRate;
            this.reward = reward;
            this.firstReward = firstReward;
            this.isMultiPlayerBattle = isMultiPlayerBattle;
            this.addedEventPoints = addedEventPoints;
        }

        public BattleResultModel(ResultResponseInfo result, List<BattleEventRecordInfo> previousEventPoints)
        {
            // The raw response value is cast straight to the enum, so the server's numbering must
            // match BattleResultType.
            this.result = (BattleResultType)result.result;
            this.addedExp = result.addedExp;
            this.addedRate = result.addedRate;
            reward = new BattleRewardModel(result.reward);
            firstReward = new None<BattleRewardModel>();
            isFirstClear = false;
            isMultiPlayerBattle = true;
            addedEventPoints = GetAddedEventPoints(result.eventPoints, previousEventPoints);
        }

        public BattleResultModel(StageFinishResponseInfo result, BattleResultType resultType)
        {
            this.result = resultType;
            addedExp = result.addedExp;
            // Stage battles carry no rate change or event points, so both are fixed to zero or
            // empty here.
            addedRate = 0;
            reward = new BattleRewardModel(result.reward);
            firstReward = result.firstReward != null
                ? (Option<BattleRewardModel>)new Some<BattleRewardModel>(new BattleRewardModel(result.firstReward))
                : new None<BattleRewardModel>();
            isFirstClear = result.isFirstClear;
            isMultiPlayerBattle = false;
            addedEventPoints = EmptyEventPoints;
        }

        /// <summary>
        /// One shared instance is returned wherever there are no gains, so callers must not add to
        /// the list it hands out.
        /// </summary>
        static readonly List<BattleEventRecordInfo> EmptyEventPoints = new List<BattleEventRecordInfo>();
        
        
        /// <summary>
        /// For each record after the battle, finds the record before it with the same id and
        /// subtracts. For example, after 120 and before 100 gives 20, and an id missing before
        /// gives the full 120. A null before list counts as all zeros, and records found only
        /// before are dropped.
        /// </summary>
        static List<BattleEventRecordInfo> GetAddedEventPoints(List<BattleEventRecordInfo> after, List<BattleEventRecordInfo> before)
        {
            if (after.IsNullOrEmpty())
            {
                return EmptyEventPoints;
            }

            var addedPoints = new List<BattleEventRecordInfo>();

            for (var i = 0; i < after.Count; i++)
            {
                var afterRecord = after[i];
                var beforeRecord = before?.Find(record => record.id == afterRecord.id);
                var addedPoint = afterRecord.point - (beforeRecord == null ? 0 : beforeRecord.point);
                addedPoints.Add(new BattleEventRecordInfo(afterRecord.id, afterRecord.eventId, addedPoint));
            }

            return addedPoints;
        }

        public override string ToString()
        {
            return
                $"BattleResultModel ( result: {result}, addedExp: {addedExp}, addedRate: {addedRate}, reward: {reward}, firstReward: {firstReward}, isMultiPlayerBattle: {isMultiPlayerBattle})";
        }

        /// <summary>
        /// The first-clear reward is updated only when it is present.
        /// </summary>
        public void UpdateCache()
        {
            reward.UpdateCache();
            firstReward.Foreach(r => { r.UpdateCache(); });
        }
    }
}
