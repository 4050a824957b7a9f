/*
 * Owns the status panels of the growth report and the per-frame exp step that all of them advance
 * by. CreateCaptainStatus instantiates and registers one panel per captain. InitLvUpAnimation runs
 * once all panels exist: it forwards each panel's level-up with its color and sizes the step from
 * the captain with the lowest starting exp, resizing it whenever that captain levels up. DoAll
 * applies an action to the panels in list order, and DoAllWithShuffle does so in a random order.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using UnityEngine;
using System;
using System.Linq;

namespace Belretec.Battle
{
    /// <summary>
    /// キャプテン成長ステータスのリスト.
    /// </summary>
    public class CaptainGrowthStatusList : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// プレハブ：キャプテン成長・ステータス表示
        /// </summary>
        [SerializeField]
        private CaptainGrowthStatus growthStatusPrefab;

        private double growthStep;

        private List<CaptainGrowthStatus> growthStatusList = new List<CaptainGrowthStatus>();

        public double GrowthStep
        {
            get { return growthStep; }
        }

        /// <summary>
        /// キャプテンのステータスパネルを作成.
        /// </summary>
        /// <param name="node">      表示する箇所のノード                </param>
        /// <param name="captain">   対象キャプテン                  </param>
        /// <param name="before">    ユーザーキャプテン情報           </param>
        /// <param name="after">     キャプテン情報                 </param>
        public void CreateCaptainStatus(CaptainGrowthStatusNode node, Captain captain
            , OwnedCardInfo before, OwnedCardInfo after)
        {
            var status = Instantiate(growthStatusPrefab);
            // Passing false keeps the prefab's local layout under the node instead of its world
            // position.
            status.transform.SetParent(node.transform, false);

            // パネルのリストに追加
            this.growthStatusList.Add(status);

            status.Init(captain, before, after);
        }

        public void InitLvUpAnimation(Action<UnitColor, bool> onLvUp)
        {
            DoAll(status =>
            {
                status.OnLvUpAction += (s, isSkillUp) =>
                {
                    onLvUp.Invoke(s.Color, isSkillUp);
                };
            });
            // The panel with the lowest before exp sets the pace, and each of its level-ups
            // resizes the step to its new band.
            var leastGrowingStatus = growthStatusList.MinBy(item => item.BeforeExp);
            leastGrowingStatus.OnLvUpAction += OnLeastGrowingCaptainLvUp;
            UpdateGrowthStep(BaseStorage<ExperienceStorage, ExperienceData>.Instance.GetMaxNextExperience(leastGrowingStatus.BeforeExp, 1));
        }

        private void OnLeastGrowingCaptainLvUp(CaptainGrowthStatus status, bool isSkillUp)
        {
            UpdateGrowthStep(status.MaxNextExperience);
        }

        private void UpdateGrowthStep(long nextExperience)
        {
            // Per frame, the step is 60 × deltaTime percent of the band width, so a band fills in
            // about 100 frames at 60 fps. For a band of 500 with deltaTime 1/60, the step is 5.
            // deltaTime is read only when the step is recomputed.
            this.growthStep = nextExperience * (double)(60f * UnityEngine.Time.deltaTime) / 100;
        }

        /// <summary>
        /// リストの要素に指定した処理をそれぞれ適用する
        /// </summary>
        /// <param name="action">適用する処理</param>
        public void DoAll(Action<CaptainGrowthStatus> action)
        {
            growthStatusList.ForEach(status =>
            {
                action.Invoke(status);
            });
        }

        /// <summary>
        /// リストの要素に指定した処理を適当な順番でそれぞれ適用する
        /// </summary>
        /// <param name="action">適用する処理</param>
        public void DoAllWithShuffle(Action<CaptainGrowthStatus> action)
        {
            // The indices are shuffled rather than the panels, so the stored order that DoAll uses
            // stays fixed.
            List<int> numberList = Shuffle(Enumerable.Range(0, this.growthStatusList.Count).ToList());

            for (int i = 0; i < numberList.Count; i++)
            {
                int number = numberList.ElementAt(i);
                action.Invoke(growthStatusList[number]);
            }
        }

        private static List<int> Shuffle(List<int> aList)
        {
            int count = aList.Count;
            int n;
            int item;

            // Fisher–Yates shuffle in place: each position swaps with a random index from itself
            // to the end. The integer Random.Range excludes count, so every index stays in range.
            for (int last = 0; last < count; last++)
            {
                n = UnityEngine.Random.Range(last, count);
                item = aList[n];
                aList[n] = aList[last];
                aList[last] = item;
            }

            return aList;
        }
    }
}
