/*
 * A single stage, the leaf of the map, area, group and stage tree. Constructing it looks up its
 * thumbnail card and registers it in the scene's StageDataRepository. Its group refreshes the
 * clear, new and opened flags through UpdateState, which reads cached stage records and stage
 * requirement data. Cost data is looked up on first access and then cached.
 */
namespace Belretec.Quest
{
    using AnimationBlockLibrary;
    using Belretec.Common;
    using Belretec.Common.Cache;
    using Belretec.Common.Storage;
    using Belretec.Common.Storage.Local;
    using Belretec.Network.API.Models;
    using Belretec.Network.API.Models.Responses;
    using System.Collections.Generic;
    using System.Linq;
    using Elrezo;

    public class Stage : StageBase, StageGroup.IStageAccessor, IStageRequirementChecker
    {
        public StageGroup group;
        public StageData data;
        public StageCostData costData;
        public Option<CardData> thumbnailCard;
        public bool isClear;
        public bool isNew;
        public bool isOpened;
        public bool isNeedOpenEffect;
        private Option<StageCostData> costDataOpt;

        public Stage(StageGroup group, StageData data)
        {
            this.group = group;
            this.data = data;
            this.thumbnailCard = CardStorage.Instance.GetDataById(data.thumbnailCardId);
            // Reads group.area, so the group must set its area before it builds its stages.
            OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.AddIndex(group.area.map, group.area, group, this);
        }

        /// <summary>
        /// Wrapped in an animation block so the flags are computed when the block runs, not when it
        /// is built.
        /// </summary>
        AnimationBlock StageGroup.IStageAccessor.UpdateState() => 
            new SingleAnimation(delegate () {
                this.isClear = this.IsClear();
                this.isNew = this.IsNew();
                this.isOpened = this.IsOpened();
            });

        private bool IsClear() => 
            StageRecordsCache.Instance.SafeGet().Map<bool>(delegate (StageRecordsResponseInfo info) {
                StageRecordInfo local1 = info.records.Find(r => r.stageId == this.data.id);
                // No record for this stage counts as not cleared, and an empty cache also gives
                // false.
                return (local1 != null) ? local1.isClear : false;
            }).GetOrElse(false);

        private bool IsNew() => 
            StageRecordsCache.Instance.SafeGet().Map<bool>(delegate (StageRecordsResponseInfo info) {
                StageRecordInfo local1 = info.records.Find(r => r.stageId == this.data.id);
                // No record for this stage counts as new, but an empty cache gives false.
                return (local1 != null) ? local1.isNew : true;
            }).GetOrElse(false);

        protected override bool IsOpenedCheck(long clearStageId = -1)
        {
            List<StageRequirementData> source = StageRequirementStorage.Instance.GetAll();
            // Collects the openStageId of every requirement for this stage.
            List<long> list2 = (from r in source.FindAll(req => req.stageId == this.data.id) select r.openStageId).ToList<long>();
            if (clearStageId <= 0L)
            {
                return this.IsOpened(list2);
            }
            // With a cleared stage given, the check needs at least one requirement and then drops
            // that id. For example, requirements [10, 11] with clearStageId 10 pass [11] to the
            // inherited IsOpened.
            return ((list2.Count > 0) && this.IsOpened((from r in list2 where r != clearStageId select r).ToList<long>()));
        }

        public Option<StageCostData> CostDataOpt
        {
            get
            {
                // Null means not yet looked up. The Option from the first matching cost entry is
                // cached, so later reads skip the storage scan.
                if (this.costDataOpt == null)
                {
                    List<StageCostData> all = StageCostStorage.Instance.GetAll();
                    this.costDataOpt = (from c in all where c.stageId == this.data.id select c).FirstOpt<StageCostData>();
                }
                return this.costDataOpt;
            }
        }
    }
}
