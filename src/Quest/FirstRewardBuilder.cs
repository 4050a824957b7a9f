/*
 * Fills a fixed set of reward slots with the first-clear rewards of a stage. ChangeFirstReward
 * looks up the stage's reward list, and BuildForTreasure fills the slots. Each slot holds one
 * thumbnail builder, which is created once and reused on later calls.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using UnityEngine;

namespace Belretec.Quest {
    public class FirstRewardBuilder : MonoBehaviour {

        [SerializeField]
        private List<RectTransform> rewardTransformList;
        [SerializeField]
        private ThumbnailRewardBuilder rewardBuilderPrefab;
        private Dictionary<int,ThumbnailRewardBuilder> rewardDictionary;

        public void ChangeFirstReward(long stageId, bool isClear) {
            var firstRewardList = StageFirstRewardStorage.Instance.GetDataListByStageId(stageId);
            BuildForTreasure(firstRewardList, isClear);
        }

        private void BuildForTreasure(List<StageFirstRewardData> rewards, bool isClear) {
            if (rewardDictionary == null) {
                rewardDictionary = new Dictionary<int, ThumbnailRewardBuilder>();
            }
            // Walks the slots by index. With 3 slots and 2 rewards, slots 0 and 1 are shown and
            // slot 2 is hidden; rewards beyond the slot count are never shown.
            for (var i = 0; i < rewardTransformList.Count; i++) {
                if (!rewardDictionary.ContainsKey(i)) {
                    // A builder is created and parented under its slot only the first time that
                    // slot index is seen.
                    var builder = Instantiate(rewardBuilderPrefab);
                    builder.transform.SetParent(rewardTransformList[i], false);
                    rewardDictionary.Add(i, builder);
                }
                var rewardbuilder = rewardDictionary[i];
                if (i >= rewards.Count) {
                    rewardbuilder.gameObject.SetActive(false);
                }
                else {
                    rewardbuilder.gameObject.SetActive(true);
                    rewardbuilder.ShowAsGray(isClear);
                    rewardbuilder.Build(rewards[i]);
                }
            }
        }
    }
}
