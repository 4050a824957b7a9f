/*
 * A quest area in the stage tree, holding the groups built from storage. UpdateState(difficulty)
 * first refreshes all groups in parallel, then derives the area's flags from theirs.
 * CheckAdditionalEffect runs the groups' checks for a cleared stage, then decides whether the area
 * needs its open effect, clear scenario and clear effect, saving a record for each flag it newly
 * raises. The constructor reads those records back and sets each flag whose record is not yet
 * notified. CheckAdditionalEffect reads isOpened and isClear, so it relies on an earlier
 * UpdateState.
 */
namespace Belretec.Quest
{
    using AnimationBlockLibrary;
    using Belretec.Common;
    using Belretec.Common.Storage;
    using Belretec.Common.Storage.Local;
    using Belretec.Network.API.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Elrezo;

    public class StageArea : StageBase, StageMap.IStageAccessor, IStageRequirementChecker
    {
        public StageMap map;
        public StageAreaData data;
        public List<StageGroup> groupList;
        private int currentDifficulty;
        public bool isClear;
        public bool isNew;
        public bool isOpened;
        public bool isEnabled;
        public bool isNeedOpenEffect;
        public bool isNeedClearEffect;
        public bool isNeedClearScenario;
        public bool isNeedStartScenario;
        public Option<int> turnTime;

        public StageArea(StageMap map, StageAreaData data)
        {
            this.map = map;
            this.data = data;
            // Each StageGroup builds its own stages, so constructing an area constructs its whole
            // subtree.
            this.groupList = (from groupData in from g in StageGroupStorage.Instance.GetAll() where g.areaId == this.data.id select g select new StageGroup(this, groupData)).ToList<StageGroup>();
            // A flag is set only when a record exists and its isNotified is false. Without a
            // record the flag stays false.
            if (NewOpenQuestAreaStorage.Instance.GetDataById(data.id).Map<bool>((NewOpenQuestAreaData n) => !n.isNotified).GetOrElse(false))
            {
                this.isNeedOpenEffect = true;
            }
            if (ClearQuestAreaEffectStorage.Instance.GetDataById(data.id).Map<bool>((ClearQuestAreaEffectData c) => !c.isNotified).GetOrElse(false))
            {
                this.isNeedClearEffect = true;
            }
            if (ClearQuestAreaScenarioStorage.Instance.GetDataById(data.id).Map<bool>((ClearQuestAreaScenarioData c) => !c.isNotified).GetOrElse(false))
            {
                this.isNeedClearScenario = true;
            }
        }

        AnimationBlock StageMap.IStageAccessor.UpdateState(int difficulty)
        {
            SequentialAnimationCollection collection = new SequentialAnimationCollection();
            // StageGroup implements these methods explicitly, so the cast to the interface is
            // needed to call them. All groups run in parallel, and the sequence waits for the
            // callback before the next step.
            collection.Add(new SingleAnimation(callback => new ParallelAnimationCollection(this.groupList.Cast<StageArea.IStageAccessor>().Select<StageArea.IStageAccessor, AnimationBlock>(group => group.UpdateState(difficulty)).ToList<AnimationBlock>()).Execute(callback)));
            // Must come after the group refresh, because IsClear, IsNew and IsNeedStartScenario
            // read the group flags it sets.
            collection.Add(new SingleAnimation(() => {
                // Set before IsOpened, because IsOpenedCheck filters requirements by
                // currentDifficulty.
                this.currentDifficulty = difficulty;
                this.isClear = this.IsClear();
                this.isNew = this.IsNew();
                this.isOpened = this.IsOpened();
                this.isEnabled = this.data.enabled && this.InPeriod();
                this.isNeedStartScenario = this.IsNeedStartScenario();
                // Takes turnTime from the first group that has a selected stage, and is empty if
                // none has one.
                this.turnTime = (from s in this.groupList.SelectMany<StageGroup, Stage>(grp => grp.stageOpt.ToList()) select s.data.turnTime).FirstOpt();
            }));
            return collection;
        }

        AnimationBlock StageMap.IStageAccessor.CheckAdditionalEffect(long clearStageId)
        {
            SequentialAnimationCollection collection = new SequentialAnimationCollection();
            collection.Add(new SingleAnimation(callback => new ParallelAnimationCollection(this.groupList.Cast<StageArea.IStageAccessor>().Select<StageArea.IStageAccessor, AnimationBlock>(group => group.CheckAdditionalEffect(clearStageId)).ToList<AnimationBlock>()).Execute(callback)));
            collection.Add(new SingleAnimation(delegate () {
                // A flag that is already raised is kept. These steps only raise flags and never
                // clear them.
                if (!this.isNeedOpenEffect)
                {
                    // Uses isOpened from the most recent UpdateState.
                    this.isNeedOpenEffect = this.IsNewOpenByStage(clearStageId) && this.isOpened;
                    if (this.isNeedOpenEffect)
                    {
                        NewOpenQuestAreaData obj = new NewOpenQuestAreaData(this.data.id);
                        NewOpenQuestAreaStorage.Instance.Save(obj);
                    }
                }
            }));
            collection.Add(new SingleAnimation(delegate () {
                if (!this.isNeedClearScenario)
                {
                    // A clear scenario is needed only if the area has a valid scenario id, is
                    // cleared by this very stage and is opened.
                    this.isNeedClearScenario = BaseStorageData.IsValidId(this.data.clearScenarioId) && (this.IsClearCheck(clearStageId) && this.isOpened);
                    if (this.isNeedClearScenario)
                    {
                        ClearQuestAreaScenarioData obj = new ClearQuestAreaScenarioData(this.data.id);
                        ClearQuestAreaScenarioStorage.Instance.Save(obj);
                    }
                }
            }));
            collection.Add(new SingleAnimation(delegate () {
                if (!this.isNeedClearEffect)
                {
                    this.isNeedClearEffect = this.IsClearCheck(clearStageId) && this.isOpened;
                    if (this.isNeedClearEffect)
                    {
                        ClearQuestAreaEffectData obj = new ClearQuestAreaEffectData(this.data.id);
                        ClearQuestAreaEffectStorage.Instance.Save(obj);
                    }
                }
            }));
            return collection;
        }

        private bool InPeriod()
        {
            StageDataRepository instance = OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance;
            // For stageType 2 the area is in period only if LimitedQuestList has an entry for this
            // area. Every other type is always in period.
            switch (this.data.stageType)
            {
                case 2:
                    return instance.LimitedQuestList.Any<LimitedQuestInfo>(quest => quest.areaId == this.data.id);
            }
            return true;
        }

        /// <summary>
        /// All returns true on an empty list, so an area without groups counts as cleared, and
        /// IsNew likewise counts it as new.
        /// </summary>
        private bool IsClear() => 
            this.groupList.All<StageGroup>(group => group.isClear);

        private bool IsNew() => 
            this.groupList.All<StageGroup>(group => group.isNew);

        /// <summary>
        /// False once any group is cleared or when there is no valid start scenario id. Otherwise
        /// it is true unless a stored record is already notified.
        /// </summary>
        private bool IsNeedStartScenario()
        {
            bool flag;
            if (this.groupList.Any<StageGroup>(group => group.isClear))
            {
                flag = false;
            }
            else if (!BaseStorageData.IsValidId(this.data.startScenarioId))
            {
                flag = false;
            }
            else
            {
                Option<StartQuestAreaScenarioData> dataById = StartQuestAreaScenarioStorage.Instance.GetDataById(this.data.id);
                flag = !dataById.IsDefined || !dataById.Get().isNotified;
            }
            return flag;
        }

        protected override bool IsOpenedCheck(long clearStageId = -1)
        {
            // Returns false for a time-limited area not in the limited quest list, before
            // requirements are checked.
            if ((this.data.stageType == 2) && !this.map.repository.LimitedQuestList.Any<LimitedQuestInfo>(limitedQuest => limitedQuest.areaId == this.data.id))
            {
                return false;
            }
            List<StageAreaRequirementData> source = StageAreaRequirementStorage.Instance.GetAll();
            // Only requirements for this area at the current difficulty apply.
            List<long> list2 = (from r in source.FindAll(req => (req.areaId == this.data.id) && (req.difficulty == this.currentDifficulty)) select r.openStageId).ToList<long>();
            if (clearStageId > 0L)
            {
                // With a cleared stage, the area reports opened only if that stage is one of its
                // requirements, and then only the rest are checked. For example, [5, 7] with
                // clearStageId 5 checks [7], and clearStageId 9 gives false.
                if ((list2.Count > 0) && list2.Contains(clearStageId))
                {
                    return (this.data.enabled && this.IsOpened((from r in list2 where r != clearStageId select r).ToList<long>()));
                }
                return false;
            }
            return (this.data.enabled && this.IsOpened(list2));
        }

        private bool IsClearCheck(long clearStageId)
        {
            // Reads the cached isClear, so UpdateState must have run.
            if (!this.isClear)
            {
                return false;
            }
            // True if any group's selected stage is the one just cleared.
            return this.groupList.Any<StageGroup>(delegate (StageGroup group) {
                Option<Stage> stageOpt = group.stageOpt;
                return stageOpt.Map<bool>((Stage stage) => stage.data.id == clearStageId).GetOrElse(false);
            });
        }

        /// <summary>
        /// Lets StageMap drive areas through explicitly implemented methods that stay off the
        /// public surface.
        /// </summary>
        internal interface IStageAccessor
        {
            AnimationBlock UpdateState(int difficulty);
            AnimationBlock CheckAdditionalEffect(long clearStageId);
        }
    }
}
