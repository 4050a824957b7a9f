/*
 * Builds and tracks unlock state of quest stages for one quest mode: maps read from storage own
 * areas, which own groups that may hold a stage. LoadAllStage must run first, since it creates the
 * map list that the Has* properties, GetMap, UpdateState and CheckAdditionalEffect walk.
 * UpdateState and CheckAdditionalEffect return animation blocks that fan out through the internal
 * accessor interfaces to each map and then its areas. After a clear, maps detect open, difficulty
 * and scenario effects not yet shown and save them to local storages. SyncCR refreshes the event
 * and stage-record caches that limited quests and difficulty checks read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Diagnostics;
using UnityEngine.UI;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Network.API.Models.Responses;
using Belretec.Common.Cache;
using Belretec.Common;
using AnimationBlockLibrary;
using Debug = UnityEngine.Debug;

using Elrezo;


namespace Belretec.Quest {
    /// <summary>
    /// 全てのステージ情報.
    /// </summary>
    [ForceExecuteMethod(order = 0)]
    public class StageDataRepository : QuestSingletonMonoBehaviour<StageDataRepository>, IAutoCreate {

        public StageDataRepository() {
        }

        // クエスト開始時などにセットしておく
        private Dictionary<long, StageIndex> stageIndex = new Dictionary<long, StageIndex> ();

        /// <summary>
        /// Stays null until SyncCR finds a value in the events cache.
        /// </summary>
        private List<LimitedQuestInfo> limitedQuestList;

        [NonSerialized]
        public bool areAllStagesCleared = false;
        private bool isUpdated = false;
        /// <summary>
        /// Null until LoadAllStage runs, so the Has* properties and the animation methods below
        /// would throw if used before it.
        /// </summary>
        private List<StageMap> mapList;
        [NonSerialized]
        public bool isNeedOpenVersus = false;

        public List<LimitedQuestInfo> LimitedQuestList {
            get { return limitedQuestList; }
        }

        public bool IsUpdated {
            get { return isUpdated; }
        }

        /// <summary>
        /// Each Has* property scans the whole map, area and group tree on every read, so the flags
        /// reflect the latest UpdateState or CheckAdditionalEffect run.
        /// </summary>
        public bool HasClearStage {
            get {
                return mapList.SelectMany (map => map.areaList).SelectMany (area => area.groupList).Any (group => group.isNeedClearScenario);
            }
        }

        public bool HasClearArea {
            get {
                return mapList.SelectMany (map => map.areaList).Any (area => area.isNeedClearEffect || area.isNeedClearScenario);
            }
        }

        public bool HasNewOpenStage {
            get {
                return mapList.SelectMany (map => map.areaList).SelectMany (area => area.groupList).Any (group => group.isNeedOpenEffect);
            }
        }

        public bool HasNewOpenArea {
            get {
                return mapList.SelectMany (map => map.areaList).Any (area => area.isNeedOpenEffect);
            }
        }

        public bool HasNewOpenDifficulty {
            get {
                return mapList.Any (map => map.isNeedOpenDifficultyEffect);
            }
        }

        public bool HasNewOpenMap {
            get {
                return mapList.Any (map => map.isNeedOpenMapEffect);
            }
        }

        public List<StageMap> MapList {
            get {
                return mapList;
            }
        }

        /// <summary>
        /// Matches on the map data id and yields an empty Option when no loaded map has it.
        /// </summary>
        public Option<StageMap> GetMap(long mapId) {
            return mapList.FirstOpt (stageMap => stageMap.data.id == mapId);
        }

        public AnimationBlock Sync() {
            return this.CoroutineAnimation(SyncCR());
        }

        /// <summary>
        /// Replaces the map list wholesale, so earlier StageMap objects and their effect flags are
        /// dropped; each new map builds its own areas in its constructor.
        /// </summary>
        public void LoadAllStage(QuestMode mode) {
            var mapAll = StageMapStorage.Instance.GetAll ();
            mapList = mapAll.Where (mapData => mapData.questModeId == (int)mode).Select (mapData => new StageMap (this, mapData)).ToList();
        }

        /// <summary>
        /// isUpdated is set inside the loop, so with an empty map list it stays false.
        /// </summary>
        public AnimationBlock UpdateState(int difficulty) {
            return new SingleAnimation(() => {
                mapList.ForEach(map => {
                    ((IStageAccessor)map).UpdateState(difficulty).Execute();
                    this.isUpdated = true;
                });
            });
        }

        internal interface IStageAccessor {
            AnimationBlock UpdateState(int difficulty);

            AnimationBlock CheckAdditionalEffect(long clearStageId);
        }

        /// <summary>
        /// Cleared stage id and mode drive three separate outcomes: map/area effect checks, the
        /// all-stages flag, and the versus flag.
        /// </summary>
        public AnimationBlock CheckAdditionalEffect(QuestMode mode, long clearStageId) {
            return new SingleAnimation(() => {
                mapList.ForEach (map => {
                    ((IStageAccessor) map).CheckAdditionalEffect(clearStageId).Execute();
                });

                //こっちはステージの概念とは別！
                if (clearStageId > 0 &&
                    QuestModeStorage.Instance.GetDataById((int)mode).Map(data => { return data.allStagesClearedEffect; }).GetOrElse(false)) 
                {
                    // Groups without a stage count as cleared through GetOrElse(true), so only
                    // groups holding an uncleared stage make this false.
                    areAllStagesCleared = mapList.SelectMany (map => map.areaList).SelectMany (area => area.groupList).All (group => group.stageOpt.Map (stage => stage.isClear).GetOrElse(true));
                } else {
                    // Also reached when the mode has no data, because the Option falls back to
                    // false.
                    areAllStagesCleared = false;
                }

                // Recomputed on every call, so it is true only while the last cleared stage id is
                // 1031.
                isNeedOpenVersus = clearStageId == 1031;
            });
        }
        /// <summary>
        /// Both cache requests run in sequence and complete before the event list is read below.
        /// </summary>
        IEnumerator SyncCR() {
            yield return NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                AllEventsCache.Instance.UpdateCacheRequest(),
                StageRecordsCache.Instance.UpdateCacheRequest()
            );

            var nowDate = TimeUtility.GetNow();
            AllEventsCache.Instance
                .Get()
                .Foreach(info => {
                    // Runs only when the events cache has a value; otherwise the previous list is
                    // kept.
                    limitedQuestList = info.eventInfo.AvailableLimitedQuests(nowDate);
                });
        }

        /// <summary>
        /// <see cref="StageIndex"/>を登録する.
        /// </summary>
        public void AddIndex(StageMap map, StageArea area, StageGroup group, Stage stage) {
            // Removing first lets a later registration for the same stage id replace the earlier
            // one instead of throwing on Add.
            if (stageIndex.ContainsKey (stage.data.id)) {
                stageIndex.Remove (stage.data.id);
            }
            stageIndex.Add (stage.data.id, new StageIndex(map, area, group, stage));
        }

        /// <summary>
        /// 指定したステージIDに対応する<see cref="StageIndex"/>を返す.
        /// </summary>
        public Option<StageIndex> GetIndex(long stageId) {
            return stageIndex.GetValueOpt(stageId);
        }
    }


    /// <summary>
    /// ステージのマップ、難易度、エリア、グループの選択を行うために
    /// 対象のステージから逆引きする必要が度々あるため<br/>
    /// ユニークなステージIDで一気に検索する方法.
    /// </summary>
    public class StageIndex {
        /// <summary>
        /// 親マップ.
        /// </summary>
        public StageMap map;
        /// <summary>
        /// 親エリア.
        /// </summary>
        public StageArea area;
        /// <summary>
        /// 親グループ.
        /// </summary>
        public StageGroup group;
        /// <summary>
        /// 自身.
        /// </summary>
        public Stage stage;

        public StageIndex(StageMap map, StageArea area, StageGroup group, Stage stage) {
            this.map = map;
            this.area = area;
            this.group = group;
            this.stage = stage;
        }

        public int difficulty {
            get {
                return stage.data.difficulty;
            }
        }
    }

    public abstract class StageBase {
        protected StageBase() {
        }

        /// <summary>
        /// Passes no id, so IsOpenedCheck receives -1 and judges the plain open state rather than
        /// an open caused by a specific clear.
        /// </summary>
        protected bool IsOpened() {
            return IsOpenedCheck();
        }

        /// <summary>
        /// 指定されたステージのクリアにより新しくオープンしたか.
        /// このStageBaseがオープンしているか否かの再チェックに利用する事ができる.
        /// </summary>
        /// <param name="clearStageId">クリアしたステージID</param>
        protected bool IsNewOpenByStage(long clearStageId) {
            return IsOpenedCheck(clearStageId);
        }

        /// <summary>
        /// Any clearStageId of 0 or less means no specific clear; subclasses branch on clearStageId
        /// &gt; 0.
        /// </summary>
        protected abstract bool IsOpenedCheck(long clearStageId = -1);
    }

    /// <summary>
    /// 一つのマップ.
    /// </summary>
    public class StageMap : StageBase, StageDataRepository.IStageAccessor, IStageRequirementChecker {
        /// <summary>
        /// 親.
        /// </summary>
        public StageDataRepository repository;

        /// <summary>
        /// マップデータ.
        /// </summary>
        public StageMapData data;

        /// <summary>
        /// このマップに存在するエリア.
        /// </summary>
        public List<StageArea> areaList;

        [NonSerialized]
        private int currentDifficulty;

        [NonSerialized]
        public int maxDifficulty;

        [NonSerialized]
        public bool isOpened = false;

        [NonSerialized]
        public bool isEnabled = false;

        [NonSerialized]
        public bool isNeedOpenDifficultyEffect;

        [NonSerialized]
        public bool isNeedOpenMapEffect;

        [NonSerialized]
        public bool isNeedClearMapScenario;

        public StageMap(StageDataRepository repository, StageMapData data) {
            this.repository = repository;
            this.data = data;

            var areaAll = StageAreaStorage.Instance.GetAll ();
            // Each area is built with this map as parent and reads its own storage data in its
            // constructor.
            areaList = areaAll.Where(m => m.mapId == this.data.id).Select (areaData =>  new StageArea(this, areaData)).ToList();

            // 新規解放演出があるかをチェックする
            // 演出表示済みでない場合、この判定を使用する.
            var newOpenMap = NewOpenQuestMapStorage.Instance.GetDataById(data.id);
            // Pending effect flags start true only for stored records whose isNotified is still
            // false, so effects already shown are not replayed.
            if (newOpenMap.IsDefined && newOpenMap.Get().isNotified == false) {
                isNeedOpenMapEffect = true;
            }
            // 対象の難易度のマップが開放されているかチェック
            var newOpenDifficulty = NewOpenDifficultyStorage.Instance.GetDataByMapId(data.id);
            if (newOpenDifficulty.Exists(newOpen => newOpen.isNotified == false)) {
                isNeedOpenDifficultyEffect = true;
            }
            // エリア物語が再生可能か（ざっくりとした判定がここで行っている）
            var clearScenario = ClearQuestMapScenarioStorage.Instance.GetDataById(data.id);
            if (clearScenario.IsDefined && clearScenario.Get().isNotified == false) {
                isNeedClearMapScenario = true;
            }
        }

        /// <summary>
        /// currentDifficulty is set here, and IsOpenedCheck reads it, so this must run before
        /// CheckAdditionalEffect for a meaningful open check.
        /// </summary>
        AnimationBlock StageDataRepository.IStageAccessor.UpdateState(int difficulty) {
            var animation = new SequentialAnimationCollection ();
            // Area blocks run in parallel, and the callback releases the sequence only after all
            // have finished.
            animation.Add(new SingleAnimation (callback => {
                new ParallelAnimationCollection(areaList.Cast<StageMap.IStageAccessor> ().Select (area => { 
                    return area.UpdateState (difficulty);
                }).ToList ()).Execute (callback);
            }));
            // Map-level values are recomputed only after every area has updated.
            animation.Add (new SingleAnimation (() => {
                currentDifficulty = difficulty;
                isOpened = IsOpened();
                isEnabled = data.enabled;
                maxDifficulty = GetMaxDifficulty();
            }));
            return animation;
        }

        AnimationBlock StageDataRepository.IStageAccessor.CheckAdditionalEffect(long clearStageId) {
            var animation = new SequentialAnimationCollection ();

            // Areas process the clear first, so IsClearCheck below sees their state after it.
            animation.Add (new SingleAnimation (callback => {
                new ParallelAnimationCollection(areaList.Cast<StageMap.IStageAccessor>().Select (area => { 
                    return area.CheckAdditionalEffect (clearStageId);
                }).ToList ()).Execute (callback);
            }));
            /*
                 マップとして新規解放演出があるかチェック
                 過去に再生済み＆解放演出へのアクセスの判断に利用されているので
                 現在演出に利用されていない時に上書きする.
                 この作りでクエスト開始を行った時にチェックされないのは少し問題ではあるが、
                 再生済みの物では再再生は行われないので大きな問題にはなっていない.
                 
                 演出が再生済みでない場合のみ、
                 演出の有無を上書きする.
                 */
            animation.Add (new SingleAnimation(() => {
                // A pending effect is never cleared here; the check and the save happen only when
                // no effect is waiting.
                if (this.isNeedOpenMapEffect == false) {
                    this.isNeedOpenMapEffect = IsNewOpenByStage(clearStageId);

                    if (this.isNeedOpenMapEffect) {
                        var savedata = new NewOpenQuestMapData(data.id);
                        NewOpenQuestMapStorage.Instance.Save(savedata);
                    }
                }
            }));

            // マップが以前より強くなったかのチェック
            animation.Add (new SingleAnimation (() => {
                if (this.isNeedOpenDifficultyEffect == false) {
                    // 難易度がより下の難易度に開放できていれば開放される仕組みなので
                    // 前回チェックした値を取っておいて、差分チェックを行う.
                    var before = this.maxDifficulty;
                    // The old value is overwritten even when the new one is not larger, for
                    // example with 1 when the cleared stage gates no difficulty of this map.
                    this.maxDifficulty = GetMaxDifficulty(clearStageId);
                    this.isNeedOpenDifficultyEffect = (before < this.maxDifficulty);

                    // 一個ずつ解放されう場合は差分のみ演出を行う
                    if (this.isNeedOpenDifficultyEffect) {
                        // Saves one record per newly opened level: before 2 and new max 4 gives
                        // Range(3, 2), saving difficulties 3 and 4.
                        var saveData = Enumerable.Range(before + 1, this.maxDifficulty - before)
                            .Select(difficulty => new NewOpenDifficultyData(data.id, difficulty))
                            .ToList();

                        NewOpenDifficultyStorage.Instance.Save(saveData);
                    }
                }
            }));

            // マップの物語が解放されているかのチェック
            animation.Add (new SingleAnimation(() => {
                if (this.isNeedClearMapScenario == false) {
                    // Requires a valid scenario id, every area cleared, and the cleared stage
                    // belonging to this map.
                    this.isNeedClearMapScenario = data.clearScenarioId.IsValidId() && IsClearCheck(clearStageId);

                    // マップの物語が無いマップに、ローカルストレージが設定されているのは気持ち悪いので
                    // 物語が存在するときのみに設定する
                    if (this.isNeedClearMapScenario) {
                        var saveData = new ClearQuestMapScenarioData (data.id);
                        ClearQuestMapScenarioStorage.Instance.Save (saveData);
                    }
                }
            }));
            return animation;
        }

        /// <summary>
        /// 解放されている<see cref="StageArea"/>の一覧.
        /// </summary>
        public List<StageArea> OpenedAreaList {
            get {
                // Builds a new list on each read from the areas' current isOpened flags.
                return this.areaList.Where (area => area.isOpened).ToList ();
            }
        }

        /// <summary>
        /// マップの解放判定.
        /// </summary>
        protected override bool IsOpenedCheck(long clearStageId = -1) {

            var requirementAll = StageMapDifficultyRequirementStorage.Instance.GetAll();

            // 対象の難易度の解放条件を取得
            var requirementList = requirementAll.FindAll (req => req.mapId == data.id && req.difficulty == currentDifficulty)
                .Select (req => req.openStageId)
                .ToList ();

            // With a specific clear, the map counts as newly opened only if that stage is among
            // the current difficulty's requirements; the remaining requirements are then checked
            // without it.
            if (clearStageId > 0) {
                // 対象の難易度の開放条件に対象のステージが含まれている必要がある
                if (requirementList.Count > 0 && requirementList.Contains (clearStageId)) {
                    return this.data.enabled && this.IsOpened (requirementList.Where (r => r != clearStageId).ToList ());
                }

                return false;
            } else {
                // Without a specific clear, every requirement row for the current difficulty is
                // checked.
                return this.data.enabled && this.IsOpened (requirementList);
            }
        }

        /// <summary>
        /// 引数に渡された条件を満たした時に解放される最大難易度を取得する.
        /// 引数に渡したステージが最も難易度の低いステージだった場合は1.
        /// 最も難易度の低い物は、前提ステージの物ではないので、外部に漏らすのも方法を絞る.
        /// </summary>
        /// <returns>The max difficulty.</returns>
        protected int GetMaxDifficulty(long clearStageId = -1) {

            var requirementAll = StageMapDifficultyRequirementStorage.Instance.GetDataByMapId(data.id);

            // Example: difficulty 2 needs stage A and difficulty 3 needs A and B; clearing A gives
            // sole difficulty 2, and the rest list keeps only B for 3, so the result is 3 if B has
            // a clear record, else 2.
            if (clearStageId > 0) {
                if (requirementAll.Count > 0 && requirementAll.Exists (r => r.openStageId == clearStageId)) {
                    // Treats the cleared stage as satisfied by dropping its requirement rows, and
                    // counts difficulties gated only by it as open. When the stage gates no
                    // difficulty of this map, the result is 1, so no new difficulty is reported for it.
                    var soleDifficulties = requirementAll.GroupBy (r => r.difficulty)
                        .Where (grp => grp.All (r => r.openStageId == clearStageId))
                        .Select (grp => grp.Key);
                    return Math.Max (GetMaxDifficulty (requirementAll.Where (r => r.openStageId != clearStageId).ToList ()), soleDifficulties.DefaultIfEmpty (1).Max ());
                } else {
                    // Returned when the map has no requirement rows or none names the cleared
                    // stage.
                    return 1;
                }
            }else {
                return GetMaxDifficulty(requirementAll);
            }
        }

        /// <summary>
        /// 引数に渡された条件を満たした時に解放される最大難易度を取得する.
        /// 引数に渡したステージが最も難易度の低いステージだった場合は1.
        /// </summary>
        /// <returns>The max difficulty.</returns>
        protected int GetMaxDifficulty(List<StageMapDifficultyRequirementData> requirementAll) 
        {
            // クリア判定がTrueの解放条件を取得.
            // あくまで必要因子を取得するだけで後、この因子が
            // 通常により難易度の低いマップにあるかを調査する必要がある
            var infoOpt = StageRecordsCache.Instance.SafeGet();

            var requirementGroupList = requirementAll.GroupBy (req => req.difficulty);

            // A difficulty qualifies only when every one of its required stages has a clear
            // record; a missing cache or record counts as not cleared.
            var nextDifficultyList = requirementGroupList.Where (grp => {
                // 解放条件のすべてが、解放条件のステージがクリアしていること
                return grp.All (r => {
                    return infoOpt.Map(info => {
                        var rec = info.records.Find (record => record.stageId == r.openStageId);
                        return rec != null && rec.isClear;
                    }).GetOrElse(false);
                });
            }).Select (grp => grp.Key)
                .ToList ();

            // Adding 1 keeps the minimum at 1 and gives Max a value even when no difficulty
            // qualifies: with 2 and 3 both met, the result is 3.
            nextDifficultyList.Add (1);
            return nextDifficultyList.Max ();
        }

        /// <summary>
        /// Reads the areas' isClear flags as they stand; an empty area list gives false, because
        /// the stage lookup finds nothing.
        /// </summary>
        private bool IsClearCheck(long clearStageId) {
            var allClear = areaList
                .All (area => area.isClear);

            // Only groups holding a stage are searched, via the Option turned into a list of zero
            // or one.
            var isSpecificStageClear = areaList.SelectMany (area => area.groupList)
                .SelectMany (grp => grp.stageOpt.ToList ())
                .Any(stage => stage.data.id == clearStageId);

            return (allClear && isSpecificStageClear);
        }

        /// <summary>
        /// Implemented by the areas, letting this map drive their UpdateState and
        /// CheckAdditionalEffect blocks by casting them to this interface.
        /// </summary>
        internal interface IStageAccessor {
            AnimationBlock UpdateState(int difficulty);

            AnimationBlock CheckAdditionalEffect(long clearStageId);
        }
    }
}
