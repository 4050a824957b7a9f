/*
 * Chooses one scenario for a card and scenario type, first by priority and then by weighted draw.
 * The card's appearance ids and the scenario type form a column filter on the scenario table. Each
 * hit is scored by the priority of its appearance, and only the top-scoring scenarios survive.
 * Their ratio values become the draw weights.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Enum;
using Elrezo;

namespace Belretec.Common.Storage
{
    public class ScenarioStorage:BaseStorage<ScenarioStorage,ScenarioData>
    {
        public Option<ScenarioData> GetScenarioDataByCardIdAndScenarioType(long cardId, ScenarioType scenarioType)
        {
            // 条件にあったシナリオデータを返す
            // シナリオデータはある一定の割合で抽選する
            // 抽選後ScenarioDataを返す


            //指定したカードが持つAppearanceIdを取得
            var appearanceData = CardAppearanceStorage.Instance.GetDataByCardIds(new List<long>() { cardId });

            var distinctAppearanceIds = appearanceData.Select(data => data.appearanceId).Distinct().ToList();
            //取得したAppearanceIdとシナリオで設定されているタイプで絞り込む
            var condition = new Dictionary<string, List<long>>()
            {
                { "appearanceId" ,distinctAppearanceIds},
                { "scenarioTypeId", new List<long>{(long)scenarioType} }
            };
            
            //該当するシナリオを取得

            var dataList = GetDataByOtherTableCondition(condition);

            // A scenario whose appearance row is missing scores int.MinValue, so it can win only
            // when no candidate has a real priority.
            var appearanceDataDic = dataList.ToDictionary(scenario => scenario,
                scenario => scenario.AppearanceData.Map(data => data.priority).GetOrElse(int.MinValue));
            
            // 最大優先度を取得
            var maxPriorityOption = appearanceDataDic.Values.OrderByDescending(v => v).FirstOpt();
            
            // Empty only when no scenario matched the filter.
            if (maxPriorityOption.IsEmpty)
            {
                return Option<ScenarioData>.None();
            }
            
            var maxPriority = maxPriorityOption.Get();
            
            // 最大優先度を持つシナリオをリストに取り出す
            var priorityHighestDataDic = appearanceDataDic.Where(pair=>pair.Value == maxPriority)
                .ToDictionary(pair => pair.Key, pair => (float)pair.Key.ratio);
            
            if (priorityHighestDataDic.Count > 0)
            {
                var scenarioData = WeightedRandomDrawer<ScenarioData>.Draw(priorityHighestDataDic);
                return Option<ScenarioData>.Some(scenarioData); 
            }
            
            return Option<ScenarioData>.None();
        }
    }
    
    public class ScenarioData : BaseStorageData
    {
        public string note;
        public long appearanceId;
        public long scenarioTypeId;
        public int ratio;
        public long heroId;
        public string file;
        /// <summary>
        /// Looked up on every read, not cached.
        /// </summary>
        public Option<AppearanceData> AppearanceData
        {
            get
            {
                return AppearanceStorage.Instance.GetDataById(appearanceId);
            }
        }
        
        /// <summary>
        /// Runs a fresh database query on every read.
        /// </summary>
        public List<ScenarioWordsData> ScenarioWordsDataList
        {
            get
            {
                return ScenarioWordsStorage.Instance.GetByScenarioId(id);
            }
        }
        
        /// <summary>
        /// file is itself a format string: {0} becomes the hero's file and {1} the scenario type's
        /// file, each empty if its row is missing. Example: file "{0}_{1}", hero file "h01" and
        /// type file "win" give "Download/Voice/Scenario/h01_win". A null file comes back as null,
        /// not as an empty string.
        /// </summary>
        public string CueSheetName
        {
            get
            {
                // 空欄の場合は空文字を返す。「Voice/Scenario/」から始まると空欄以外はすべて再生できないので。

                if (file.IsNullOrEmpty())
                {
                    return file;
                }

                return "Download/Voice/Scenario/{0}".Fmt(file.Fmt(HeroStorage.Instance.GetDataById(heroId).Map(hero => hero.file).GetOrElse(string.Empty),ScenarioTypeStorage.Instance.GetDataById(scenarioTypeId).Map(scenarioType => scenarioType.file).GetOrElse(string.Empty)));
            }
        }
    }
}
