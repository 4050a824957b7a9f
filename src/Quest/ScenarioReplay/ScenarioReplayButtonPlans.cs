/*
 * Supplies the buttons of the scenario replay screen. Each class implements
 * IScenarioReplayButtonPlan with an Enabled check, a click action and a button image loader.
 * ScenarioReplayButtonPlanByArea opens a nested replay canvas built from
 * ScenarioReplayUIPlanByArea, whose buttons are the start-area, clear-area and clear-stage plans
 * defined here. Those three read scenario ids and BGM from the area, map and group storages and
 * play them through StageAreaTalkRoot.OpenTalk. Their enabling depends on progress flags in the
 * scene's StageDataRepository. The image loaders return an IEnumerator from the asset download
 * manager, so callers must run them as coroutines and must accept a null sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Quest.UI;
using Elrezo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Quest.ScenarioReplay {
    /// <summary>
    /// Button for one stage area; clicking it opens a second replay canvas that lists that area's
    /// scenarios.
    /// </summary>
    public class ScenarioReplayButtonPlanByArea : IScenarioReplayButtonPlan {
        private readonly ScenarioReplayUICanvas prefab;
        private readonly Scene scene;
        private readonly long stageAreaId;

        public bool Enabled { get; protected set; }

        private string path;

        public ScenarioReplayButtonPlanByArea(Common.Storage.StageAreaData stageAreaData, ScenarioReplayUICanvas prefab, Scene scene) {
            this.prefab = prefab;
            this.scene = scene;
            stageAreaId = stageAreaData.id;

            // Computed once here from the repository's isOpened flag, unlike the other plans,
            // whose Enabled is re-evaluated on every read; an area absent from every map's
            // areaList gives false.
            Enabled = OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.MapList
                .SelectMany(stageMap => stageMap.areaList)
                .FirstOpt(stageArea => stageArea.data.id == stageAreaData.id)
                .Map(stageArea => stageArea.isOpened)
                .GetOrElse(false);

            // Only the image path is kept from the storage record; the nested area plan reads
            // storage again by stageAreaId when it is built on click.
            path = stageAreaData.ScenarioReplayButtonImageFullPath;
        }

        public void OnClick(Action onStart, Action onFinish) {
            onStart.SafeCall();

            // onStart runs before the canvas opens, and onFinish is handed on as the nested
            // canvas's onClose rather than being called here.
            ScenarioReplayUICanvas.OpenUsingPrefab(prefab, scene, new ScenarioReplayUIPlanByArea(stageAreaId, scene), onFinish);
        }

        /// <summary>
        /// The sprite reaches the button only through the callback, and it is null when the loader
        /// returns an empty option, so the receiver must handle a missing image.
        /// </summary>
        public IEnumerator LoadButtonImage(Action<Sprite> callback) {
            return OneSceneSingletonMonoBehaviour<AssetFileLoaders.AssetDownloadManager>.Instance.LoadAsync<Sprite>(path, option => {
                if (option.IsDefined) {
                    callback.SafeCall(option.Get());
                } else {
                    callback.SafeCall(null);
                }
            });
        }
    }
    /// <summary>
    /// Shared base for buttons that replay an area's own scenarios; subclasses decide which talk
    /// sources to use, which progress flags enable the button, and which image name to load.
    /// </summary>
    public abstract class ScenarioReplayButtonPlanToShowAreaScenario : IScenarioReplayButtonPlan {
        private readonly long stageAreaId;
        private readonly Scene scene;
        private readonly List<StageAreaTalkRoot.TalkSource> talkSourceList;

        protected abstract List<StageAreaTalkRoot.TalkSource> GetScenarioIds(long stageAreaId);

        protected abstract bool IsEnabledArea(StageArea area);

        protected abstract string ButtonImageName { get; }

        private string pathFormat = "Quest/Replay/Common/{0}";
        /// <summary>
        /// GetScenarioIds is called from this constructor, so an override runs before any subclass
        /// constructor body and may rely only on its argument and on storage.
        /// </summary>
        public ScenarioReplayButtonPlanToShowAreaScenario(long stageAreaId, Scene scene) {
            this.stageAreaId = stageAreaId;
            this.scene = scene;
            talkSourceList = GetScenarioIds(stageAreaId);
        }

        public void OnClick(Action onStart, Action onFinish) {
            // With no talk sources the click is dropped after logging, and neither onStart nor
            // onFinish is called.
            if (talkSourceList.IsNullOrEmpty()) {
                Debug.LogError("cannot find scenario id");
                return;
            }

            onStart.SafeCall();

            // The whole list goes to a single OpenTalk call, in the order GetScenarioIds built it.
            StageAreaTalkRoot.OpenTalk(talkSourceList, scene, onFinish, null, Constants.BGMConst.Quest);
        }

        /// <summary>
        /// Re-evaluated on each read: the area must be found in the repository and pass the
        /// subclass flag check, and at least one talk source must exist; a missing area yields
        /// false.
        /// </summary>
        public bool Enabled => OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.MapList
            .SelectMany(map => map.areaList)
            .FirstOpt(area => area.data.id == stageAreaId)
            .Map(area => IsEnabledArea(area))
            .GetOrElse(false)
            && !talkSourceList.IsNullOrEmpty();

        public IEnumerator LoadButtonImage(Action<Sprite> callback) {
            // Images come from a common folder, so the name ButtonClearArea, for example, resolves
            // through the format to Quest/Replay/Common/ButtonClearArea.
            return OneSceneSingletonMonoBehaviour<AssetFileLoaders.AssetDownloadManager>.Instance.LoadAsync<Sprite>(pathFormat.Fmt(ButtonImageName), option => {
                if (option.IsDefined) {
                    callback.SafeCall(option.Get());
                } else {
                    callback.SafeCall(null);
                }
            });
        }
    }
    /// <summary>
    /// Replays the area clear scenario, and also the map clear scenario when this area is the last
    /// one on its map.
    /// </summary>
    public class ScenarioReplayButtonPlanToShowClearAreaScenario : ScenarioReplayButtonPlanToShowAreaScenario {
        public ScenarioReplayButtonPlanToShowClearAreaScenario(long stageAreaId, Scene scene) : base(stageAreaId, scene) { }

        /// <summary>
        /// The order is fixed: the area clear source first, then the map clear source. Either may
        /// be missing, so the list holds zero, one or two entries.
        /// </summary>
        protected override List<StageAreaTalkRoot.TalkSource> GetScenarioIds(long stageAreaId) {
            var result = new List<StageAreaTalkRoot.TalkSource> ();

            var areaOpt = GetClearAreaScenarioId(stageAreaId);
            if (areaOpt.IsDefined) {
                result.Add(areaOpt.Get());
            }

            var mapOpt = GetClearMapScenarioId(stageAreaId);
            if (mapOpt.IsDefined) {
                result.Add(mapOpt.Get());
            }

            return result;
        }

        private Option<StageAreaTalkRoot.TalkSource> GetClearAreaScenarioId(long stageAreaId) {
            var stageAreaOpt = Common.Storage.StageAreaStorage.Instance.GetDataById(stageAreaId);

            // An id unknown to storage gives no source instead of an error.
            if (stageAreaOpt.IsEmpty) { return Option<StageAreaTalkRoot.TalkSource>.None(); }

            var stageAreaData = stageAreaOpt.Get();

            // クリア演出シナリオを取得
            var scenarioId = stageAreaData.clearScenarioId;

            // Only a valid id produces a source, and the area clear scenario is paired with the
            // area's own BGM.
            if (Common.Storage.BaseStorageData.IsValidId(scenarioId)) {
                return Option<StageAreaTalkRoot.TalkSource>.Some(
                    new StageAreaTalkRoot.TalkSource(scenarioId, stageAreaData.BGM)
                );
            }

            return Option<StageAreaTalkRoot.TalkSource>.None();
        }

        private Option<StageAreaTalkRoot.TalkSource> GetClearMapScenarioId(long stageAreaId) {
            var stageAreaOpt = Common.Storage.StageAreaStorage.Instance.GetDataById(stageAreaId);

            if (stageAreaOpt.IsEmpty) { return Option<StageAreaTalkRoot.TalkSource>.None(); }

            var stageAreaData = stageAreaOpt.Get();

            // The area with the highest id among those sharing this map id counts as the map's
            // last area; with areas 11, 12 and 13 on one map, only area 13 gets the map clear
            // scenario.
            var lastAreaIdOnMap = Common.Storage.StageAreaStorage.Instance.GetAll()
                .Where(area => area.mapId == stageAreaData.mapId)
                .Max(area => area.id);

            // エリアidが自身のid出ない場合は処理対象ではないので空データを返す
            if (lastAreaIdOnMap != stageAreaData.id) {
                return Option<StageAreaTalkRoot.TalkSource>.None();
            }

            var stageMapOpt = Common.Storage.StageMapStorage.Instance.GetDataById(stageAreaData.mapId);

            if (stageMapOpt.IsEmpty) { return Option<StageAreaTalkRoot.TalkSource>.None(); }

            var stageMapData = stageMapOpt.Get();

            // マップクリア演出シナリオを取得
            var scenarioId = stageMapData.clearScenarioId;

            // The map clear scenario is paired with the quest BGM constant, not with an area BGM.
            if (Common.Storage.BaseStorageData.IsValidId(scenarioId)) {
                return Option<StageAreaTalkRoot.TalkSource>.Some(
                    new StageAreaTalkRoot.TalkSource(scenarioId, Constants.BGMConst.Quest)
                );
            }

            return Option<StageAreaTalkRoot.TalkSource>.None();

        }

        /// <summary>
        /// Enabled only when the area is cleared and its isNeedClearScenario flag is false.
        /// </summary>
        protected override bool IsEnabledArea(StageArea area)
            => area.isClear && !area.isNeedClearScenario;

        protected override string ButtonImageName => "ButtonClearArea";
    }
    /// <summary>
    /// Button for one stage group's clear scenario, added by ScenarioReplayUIPlanByArea for each
    /// group in the area that has a valid clearScenarioId.
    /// </summary>
    public class ScenarioReplayButtonPlanToShowClearStageScenario : IScenarioReplayButtonPlan {
        private readonly long stageGroupId;
        private readonly long scenarioId;
        private readonly ISoundPlayable bgm;
        private readonly Scene scene;

        /// <summary>
        /// Searches the groups of every area on every map in the repository. The group must be
        /// cleared with isNeedClearScenario false, and the stored scenario id must also be valid.
        /// </summary>
        public bool Enabled => OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.MapList
            .SelectMany(stageMap => stageMap.areaList)
            .SelectMany(stageArea => stageArea.groupList)
            .FirstOpt(stageGroup => stageGroup.data.id == stageGroupId)
            .Map(stageGroup => stageGroup.isClear && !stageGroup.isNeedClearScenario)
            .GetOrElse(false)
            && Common.Storage.BaseStorageData.IsValidId(scenarioId);

        private string path;
        private string pathFormat = "Quest/Replay/{0}/{0}";
        public ScenarioReplayButtonPlanToShowClearStageScenario(Common.Storage.StageGroupData stageGroupData, Scene scene) {
            scenarioId = stageGroupData.clearScenarioId;
            // Falls back to the quest BGM when the group has no area record.
            bgm = stageGroupData.StageAreaOpt
                .Map(stage => stage.BGM)
                .GetOrElse(Constants.BGMConst.Quest);
            stageGroupId = stageGroupData.id;
            this.scene = scene;
            // Both placeholders take the group's file value, so a file value of X resolves to
            // Quest/Replay/X/X.
            path = pathFormat.Fmt(stageGroupData.file);
        }

        public void OnClick(Action onStart, Action onFinish) {

            // An invalid id ignores the click silently, without calling onStart or onFinish.
            if (!Common.Storage.BaseStorageData.IsValidId(scenarioId)) { return; }

            onStart.SafeCall();

            var source = new StageAreaTalkRoot.TalkSource(scenarioId, bgm);

            StageAreaTalkRoot.OpenTalk(source, scene, onFinish, null, Constants.BGMConst.Quest);

        }

        public IEnumerator LoadButtonImage(Action<Sprite> callback) {
            return OneSceneSingletonMonoBehaviour<AssetFileLoaders.AssetDownloadManager>.Instance.LoadAsync<Sprite>(path, option => {
                if (option.IsDefined) {
                    callback.SafeCall(option.Get());
                } else {
                    callback.SafeCall(null);
                }
            });
        }
    }
    /// <summary>
    /// Replays the scenario for starting an area; its list holds at most one source.
    /// </summary>
    public class ScenarioReplayButtonPlanToShowStartAreaScenario : ScenarioReplayButtonPlanToShowAreaScenario {
        public ScenarioReplayButtonPlanToShowStartAreaScenario(long stageAreaId, Scene scene) : base(stageAreaId, scene) { }

        protected override List<StageAreaTalkRoot.TalkSource> GetScenarioIds(long stageAreaId) {
            var scenarioList = new List<StageAreaTalkRoot.TalkSource>();

            var stageAreaOpt = Common.Storage.StageAreaStorage.Instance.GetDataById(stageAreaId);

            // The source is added only when the area exists in storage and its startScenarioId is
            // valid. Otherwise the empty list keeps the button disabled and its click is dropped.
            if(stageAreaOpt.IsDefined && Common.Storage.BaseStorageData.IsValidId(stageAreaOpt.Get().startScenarioId)) {
                var stageAreaData = stageAreaOpt.Get();
                scenarioList.Add(
                    new StageAreaTalkRoot.TalkSource(stageAreaData.startScenarioId, stageAreaData.BGM)
                );
            }


            return scenarioList;
        }

        /// <summary>
        /// Enabled once the area is opened and its isNeedStartScenario flag is false.
        /// </summary>
        protected override bool IsEnabledArea(StageArea area)
            => area.isOpened && !area.isNeedStartScenario;

        protected override string ButtonImageName => "ButtonStartArea";
    }

}
