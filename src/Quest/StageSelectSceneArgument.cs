/*
 * Supplies the quest mode for a stage-select scene, using one of two argument types, and adds a
 * check for whether stages have been cleared. One argument type works out its mode from a stage
 * id. The other is given its mode when it is constructed. The extension method reads the cached
 * stage records to test clear status.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.Enum;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using System.Linq;
using Elrezo;

namespace Belretec.Quest{
    public class StageSelectSceneArgument : IQuestModeSceneArgument
    {
        /// <summary>
        /// This is recomputed on every read by chaining the stage, group, area and map lookups. If
        /// any record is missing, or the map's questModeId is not defined in QuestMode, the result
        /// falls back to Normal.
        /// </summary>
        public QuestMode Mode => StageStorage.Instance.GetDataById(stageId)
            .FlatMap(s => StageGroupStorage.Instance.GetDataById(s.groupId))
            .FlatMap(g => StageAreaStorage.Instance.GetDataById(g.areaId))
            .FlatMap(a => StageMapStorage.Instance.GetDataById(a.mapId))
            .FlatMap(m => Enum.IsDefined(typeof(QuestMode), (int)m.questModeId) ? Option<QuestMode>.Some((QuestMode)(int)m.questModeId) : Option<QuestMode>.None())
            .GetOrElse(QuestMode.Normal);

        public long stageId;
        public bool isFirstClear;
        public bool showDeckSelect;
    }

    public class StageSelectSceneArgumentFromBattleEntrance : IQuestModeSceneArgument
    {
        public QuestMode Mode => mode;

        private QuestMode mode = QuestMode.Normal;

        public StageSelectSceneArgumentFromBattleEntrance(QuestMode mode)
        {
            this.mode = mode;
        }
    }

    public static class StageRequirementExtensions{
        /// <summary>
        /// Returns true only when every id has a cleared record in the cached stage records. If the
        /// cache is empty, every id counts as not cleared. An empty list returns true.
        /// </summary>
        public static bool IsOpened(this IStageRequirementChecker checker, List<long> openStageIds)
        {
            var infoOpt = StageRecordsCache.Instance.SafeGet();
            return openStageIds.All(id => infoOpt.Map(info =>
            {
                var record = info.records.Find(r => r.stageId == id);
                return record != null && record.isClear;
            }).GetOrElse(false));
        }
    }
}
