/*
 * Runs a scene that plays area open effects against stage records written straight into the
 * records cache. Start hides every difficulty tab and the sample area symbol, loads normal-mode
 * stages into the StageDataRepository singleton, then executes Show. Show runs a repository sync,
 * a cache overwrite with four cleared records, the inherited UpdateState and then the area select
 * UI. OpenLastBossArea writes the cache again with a fifth record, runs the repository's
 * additional-effect check for that same stage id and refreshes state.
 */
using UnityEngine;
using Belretec.Common.Enum;
using Belretec.Common.Cache;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;

namespace Belretec.Quest
{
    public class StageAreaEffectTestRoot : StageStateMonoBehaviour<StageAreaEffectTestRoot>
    {
        private static readonly int defaultMapId = 1;

        [SerializeField] private StageAreaSelectUIRoot stageAreaSelectUIRoot = null;
        [SerializeField] private StageAreaSymbol sampleAreaSymbol = null;

        protected override void Start()
        {
            base.Start();
            Debug.Log("StageAreaEffectTestRoot start");

            foreach (var tab in this.DifficultyTabContainer.TabList)
            {
                tab.gameObject.SetActive(false);
            }
            if (sampleAreaSymbol)
            {
                sampleAreaSymbol.gameObject.SetActive(false);
            }
            Belretec.Common.OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.LoadAllStage(QuestMode.Normal);

            Show().Execute();
        }

        private AnimationBlockLibrary.AnimationBlock Show()
        {
            // The steps run in order, and the fixed records are written after the sync and before
            // UpdateState, so UpdateState runs only once they are in the cache.
            var sequence = new AnimationBlockLibrary.SequentialAnimationCollection();
            sequence.Add(Common.OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.Sync());
            sequence.Add(new AnimationBlockLibrary.SingleAnimation(() => {
                OverwriteCache(false);
            }));
            sequence.Add(UpdateState());
            sequence.Add(new AnimationBlockLibrary.SingleAnimation(ShowStageAreaSelect));
            return sequence;
        }

        void ShowStageAreaSelect()
        {
            stageAreaSelectUIRoot.gameObject.SetActive(true);
            // The area select UI gets this root as its owner before its own Show animation is
            // executed.
            this.stageAreaSelectUIRoot.Init(this);
            this.stageAreaSelectUIRoot.Show().Execute();
        }

        private void OverwriteCache(bool withBoss)
        {
            // Every record carries the same two flags and only the ids differ. withBoss false
            // yields four records and true yields five.
            var stageRecords = new List<StageRecordInfo>
            {
                new StageRecordInfo(1051, false, true),
                new StageRecordInfo(2051, false, true),
                new StageRecordInfo(3051, false, true),
                new StageRecordInfo(4051, false, true)
            };
            if (withBoss)
            {
                stageRecords.Add(new StageRecordInfo(5051, false, true));
			}
            StageRecordsCache.Instance.Set(new StageRecordsResponseInfo(stageRecords));
        }

        public void OpenLastBossArea()
        {
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            // The overwrite is queued first so the cache already holds record 5051 when the
            // additional-effect check for that id runs, and UpdateState comes last.
            anim.Add(new AnimationBlockLibrary.SingleAnimation(() => OverwriteCache(true)));
            anim.Add(Common.OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.CheckAdditionalEffect(QuestMode.Normal, 5051));
            anim.Add(UpdateState());
            anim.Execute();
        }
    }
}
