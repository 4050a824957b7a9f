/*
 * A group of stages that fills one slot, with the stage chosen by difficulty. It mirrors the
 * selected stage's clear and new flags. UpdateState selects the stage, refreshes it, then computes
 * the group flags. CheckAdditionalEffect, given a cleared stage, raises and saves the open-effect
 * and clear-scenario needs, and the constructor restores unnotified ones from storage.
 */
namespace Belretec.Quest
{
    using AnimationBlockLibrary;
    using Belretec.Common.Storage;
    using Belretec.Common.Storage.Local;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Elrezo;

    public class StageGroup : StageBase, StageArea.IStageAccessor, IStageRequirementChecker
    {
        public StageArea area;
        public StageGroupData data;
        public List<Stage> stageList;
        private int currentDifficulty;
        public bool isClear;
        public bool isNew;
        public bool isOpened;
        public Option<Stage> stageOpt;
        public bool isNeedOpenEffect;
        public bool isNeedClearScenario;

        public StageGroup(StageArea area, StageGroupData data)
        {
            this.area = area;
            this.data = data;
            // Stages are built after area is assigned, since the Stage constructor reads
            // group.area.
            this.stageList = (from stageData in from s in StageStorage.Instance.GetAll() where s.groupId == this.data.id select s select new Stage(this, stageData)).ToList<Stage>();
            if (NewOpenQuestGroupStorage.Instance.GetDataById(data.id).Map<bool>((NewOpenQuestGroupData n) => !n.isNotified).GetOrElse(false))
            {
                this.isNeedOpenEffect = true;
            }
            if (ClearQuestGroupScenarioStorage.Instance.GetDataById(data.id).Map<bool>((ClearQuestGroupScenarioData c) => !c.isNotified).GetOrElse(false))
            {
                this.isNeedClearScenario = true;
            }
        }

        AnimationBlock StageArea.IStageAccessor.UpdateState(int difficulty)
        {
            SequentialAnimationCollection collection = new SequentialAnimationCollection();
            collection.Add(new SingleAnimation(() => {
                this.currentDifficulty = difficulty;
                // Selection must come before the next step, which refreshes only the selected
                // stage.
                this.stageOpt = this.StageOpt();
            }));
            // stageOpt.ToList holds zero or one stage, so at most one stage is refreshed.
            collection.Add(new SingleAnimation(callback => new ParallelAnimationCollection(this.stageOpt.ToList().Cast<StageGroup.IStageAccessor>().Select<StageGroup.IStageAccessor, AnimationBlock>(stage => stage.UpdateState()).ToList<AnimationBlock>()).Execute(callback)));
            collection.Add(new SingleAnimation(delegate () {
                // Runs after the stage refresh, so the mirrored flags are current.
                this.isClear = this.IsClear();
                this.isNew = this.IsNew();
                this.isOpened = this.IsOpened();
            }));
            return collection;
        }

        AnimationBlock StageArea.IStageAccessor.CheckAdditionalEffect(long clearStageId)
        {
            SequentialAnimationCollection collection = new SequentialAnimationCollection();
            collection.Add(new SingleAnimation(delegate () {
                if (!this.isNeedOpenEffect)
                {
                    // Unlike the area's check, this is not gated on isOpened.
                    this.isNeedOpenEffect = this.IsNewOpenByStage(clearStageId);
                    if (this.isNeedOpenEffect)
                    {
                        NewOpenQuestGroupData obj = new NewOpenQuestGroupData(this.data.id);
                        NewOpenQuestGroupStorage.Instance.Save(obj);
                    }
                }
            }));
            collection.Add(new SingleAnimation(delegate () {
                if (!this.isNeedClearScenario)
                {
                    // Needs a valid clear scenario id and this group's selected stage being the
                    // one just cleared.
                    this.isNeedClearScenario = BaseStorageData.IsValidId(this.data.clearScenarioId) && this.IsClearCheck(clearStageId);
                    if (this.isNeedClearScenario)
                    {
                        ClearQuestGroupScenarioData obj = new ClearQuestGroupScenarioData(this.data.id);
                        ClearQuestGroupScenarioStorage.Instance.Save(obj);
                    }
                }
            }));
            return collection;
        }

        private bool IsClear()
        {
            Option<Stage> stageOpt = this.stageOpt;
            // With no selected stage the group is not cleared. IsNew below likewise gives false.
            return stageOpt.Map<bool>((Stage stage) => stage.isClear).GetOrElse(false);
        }

        private bool IsClearCheck(long clearStageId)
        {
            if (!this.isClear)
            {
                return false;
            }
            Option<Stage> stageOpt = this.stageOpt;
            return stageOpt.Map<bool>((Stage stage) => stage.data.id == clearStageId).GetOrElse(false);
        }

        private bool IsNew()
        {
            Option<Stage> stageOpt = this.stageOpt;
            return stageOpt.Map<bool>((Stage stage) => stage.isNew).GetOrElse(false);
        }

        protected override bool IsOpenedCheck(long clearStageId = -1)
        {
            List<StageGroupRequirementData> source = StageGroupRequirementStorage.Instance.GetAll();
            // Only requirements for this group at the current difficulty apply.
            List<long> list2 = (from r in source.FindAll(req => (req.groupId == this.data.id) && (req.difficulty == this.currentDifficulty)) select r.openStageId).ToList<long>();
            if (clearStageId <= 0L)
            {
                return this.IsOpened(list2);
            }
            // With a cleared stage, that stage must be among the requirements, and the rest are
            // then checked. For example, [3, 4] with clearStageId 3 checks [4], and clearStageId 8
            // gives false.
            return ((list2.Count > 0) && (list2.Contains(clearStageId) && this.IsOpened((from r in list2 where r != clearStageId select r).ToList<long>())));
        }

        private Option<Stage> StageOpt()
        {
            // For stage difficulties [1, 2, 3], currentDifficulty 2 picks the stage at difficulty
            // 2, 4 picks none, and 0 picks the stage at difficulty 1.
            if (this.currentDifficulty > 0)
            {
                return this.stageList.FirstOpt<Stage>(s => s.data.difficulty == this.currentDifficulty);
            }
            return this.stageList.OrderBy<Stage, int>(s => s.data.difficulty).FirstOpt<Stage>();
        }

        /// <summary>
        /// Lets the group refresh its stage through Stage's explicit implementation.
        /// </summary>
        internal interface IStageAccessor
        {
            AnimationBlock UpdateState();
        }
    }
}
