/*
 * Runs a scene that plays stage open effects against stage records written straight into the
 * records cache. Start hides every difficulty tab and the sample symbol, loads normal-mode stages,
 * then executes a sequence: repository sync, a cache overwrite with three cleared records, the
 * inherited UpdateState, and ShowStageSelect. ShowStageSelect opens the stage select UI on the
 * first open area of the current maps. OpenBossArea adds a fourth record, checks the additional
 * effect for that id and refreshes state again.
 */
using UnityEngine;
using Belretec.Common.Enum;
using Belretec.Common.Cache;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Quest
{
    public class StageEffectTestRoot : StageStateMonoBehaviour<StageEffectTestRoot>
    {
        private static readonly int defaultMapId = 1;

        [SerializeField] private StageSelectUIRoot stageSelectUIRoot = null;

        [SerializeField] private StageSymbol sampleSymbol = null;

        protected override void Start()
        {
            base.Start();
            Debug.Log("StageEffectTestRoot start");

            foreach (var tab in this.DifficultyTabContainer.TabList)
            {
                tab.gameObject.SetActive(false);
            }
            if (sampleSymbol)
            {
                sampleSymbol.gameObject.SetActive(false);
            }
            Common.OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.LoadAllStage(QuestMode.Normal);

            Show().Execute();
        }

        private AnimationBlockLibrary.AnimationBlock Show()
        {
            var sequence = new AnimationBlockLibrary.SequentialAnimationCollection();
            sequence.Add(Common.OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.Sync());
            // This overwrite sits between the sync and UpdateState, so UpdateState runs with the
            // three fixed records in the cache.
            sequence.Add(new AnimationBlockLibrary.SingleAnimation(() => {
                OverwriteCache(false);
            }));
            sequence.Add(UpdateState());
            sequence.Add(new AnimationBlockLibrary.SingleAnimation(ShowStageSelect));
            return sequence;
        }

        public void ShowStageSelect()
        {
            // Flattens the open areas of every map in CurrentMap and keeps only the first. With
            // maps holding [A] and [B, C] the area is A, and with no open area at all nothing
            // below runs.
            this.CurrentMap.ToList()
                .SelectMany(map => map.OpenedAreaList)
                .FirstOpt()
                .Foreach(area => {
                    this.stageSelectUIRoot.Init(this, area, 1);
                    var animSeq = new AnimationBlockLibrary.SequentialAnimationCollection();
                    var spriteMapShowSeq = new AnimationBlockLibrary.SequentialAnimationCollection();
                    spriteMapShowSeq.Add(stageSelectUIRoot.LoadAreaMap());
                    spriteMapShowSeq.Add(stageSelectUIRoot.ShowAreaMap());
                    // Stage symbols load alongside the map sprite, which itself loads and then
                    // shows. The symbols are shown only after both branches finish.
                    var loadAndShowMapParallel = new AnimationBlockLibrary.ParallelAnimationCollection();
                    loadAndShowMapParallel.Add(stageSelectUIRoot.LoadStageSymbols());
                    loadAndShowMapParallel.Add(spriteMapShowSeq);
                    animSeq.Add(loadAndShowMapParallel);
                    animSeq.Add(stageSelectUIRoot.ShowStageSymbols());
                    animSeq.Execute();
                });
        }

        private void OverwriteCache(bool enough)
        {
            // Three cleared records by default; enough adds 1041, the id that OpenBossArea then
            // checks.
            var stageRecords = new List<StageRecordInfo>
            {
                new StageRecordInfo(1011, false, true),
                new StageRecordInfo(1021, false, true),
                new StageRecordInfo(1031, false, true)
            };
            if (enough) {
                stageRecords.Add(new StageRecordInfo(1041, false, true));
			}
            StageRecordsCache.Instance.Set(new StageRecordsResponseInfo(stageRecords));
        }

        public void OpenBossArea()
        {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            // The cache overwrite is queued ahead of the check for 1041 so that record is present
            // when the check runs, and UpdateState comes last.
            anim.Add(new AnimationBlockLibrary.SingleAnimation(() => OverwriteCache(true)));
            anim.Add(Common.OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.CheckAdditionalEffect(QuestMode.Normal, 1041));
            anim.Add(UpdateState());
            anim.Execute();
        }
    }
}
