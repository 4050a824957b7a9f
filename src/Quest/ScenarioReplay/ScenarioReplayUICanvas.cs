/*
 * Opens the modal replay canvas and defines the two plans it can show. OpenUsingPrefab opens the
 * prefab through the scene's CanvasStack, has ScenarioReplayUIRoot build the contents with
 * ScenarioReplayUIBuilder, and then shows the canvas. The map plan lists one area button per area
 * of a map, and clicking one opens a second canvas with the area plan. On cancel or system back,
 * the root hides the canvas and passes it the stored onClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Elrezo;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Quest.ScenarioReplay {
    public class ScenarioReplayUICanvas : AnimationUICanvasBehaviour {
        [SerializeField]
        private ScenarioReplayUIRoot root;

        public override bool IsPrefab => true;
        public override bool IsModal => true;

        public ScenarioReplayUIRoot Root => root;

        /// <summary>
        /// The contents are built before Show is called. onClose defaults to null and is stored on
        /// the root for use when the canvas is hidden.
        /// </summary>
        public static ScenarioReplayUICanvas OpenUsingPrefab(ScenarioReplayUICanvas prefab, UnityEngine.SceneManagement.Scene scene, IScenarioReplayUIPlan plan, Action onClose = null) {
            var instance = Common.SingletonMonoBehaviour<CanvasStack>
                .GetInstance(scene)
                .OpenCanvasPrefab<ScenarioReplayUICanvas>(prefab.gameObject);

            instance.Root.Init(plan, onClose);
            instance.Show();

            return instance;
        }

        /// <summary>
        /// A system back press cancels through the root, which hides the canvas and hands it
        /// onClose.
        /// </summary>
        public override bool OnSystemBackWhenOpening() {
            root.Cancel();

            return false;
        }
    }
    /// <summary>
    /// Plan for one area: a header with the area name, empty when the area is missing from storage,
    /// then the start and clear-area buttons, then one clear-stage button per group of the area.
    /// </summary>
    public class ScenarioReplayUIPlanByArea : IScenarioReplayUIPlan {
        public ScenarioReplayUIPlanByArea(long stageAreaId, Scene scene) {
            var stageAreaOpt = Common.Storage.StageAreaStorage.Instance.GetDataById(stageAreaId);

            Header = true;
            HeaderText = stageAreaOpt
                .Map(stageArea => stageArea.name)
                .GetOrElse(string.Empty);

            // The start and clear-area buttons are always listed; whether they can be used is left
            // to their Enabled checks.
            Buttons = new List<IScenarioReplayButtonPlan>() {
                new ScenarioReplayButtonPlanToShowStartAreaScenario(stageAreaId, scene),
                new ScenarioReplayButtonPlanToShowClearAreaScenario(stageAreaId, scene)
            };

            // Groups without a valid clear scenario id get no button at all; the rest are appended
            // in the order GetAll returns them.
            Common.Storage.StageGroupStorage.Instance.GetAll()
                .Where(stageGroup => stageGroup.areaId == stageAreaId)
                .Where(stageGroup => Common.Storage.BaseStorageData.IsValidId(stageGroup.clearScenarioId))
                .ToList()
                .ForEach(stageGroup =>
                    Buttons.Add(new ScenarioReplayButtonPlanToShowClearStageScenario(stageGroup, scene)));
        }

        public bool Header { get; protected set; }
        public string HeaderText { get; protected set; }
        public List<IScenarioReplayButtonPlan> Buttons { get; protected set; }
    }
    /// <summary>
    /// Plan for a map: no header, so HeaderText stays null, and one area button for each stored
    /// area with this map id.
    /// </summary>
    public class ScenarioReplayUIPlanByMap : IScenarioReplayUIPlan {
        public ScenarioReplayUIPlanByMap(long stageMapId, ScenarioReplayUICanvas prefab, Scene scene) {
            Header = false;
            Buttons = Common.Storage.StageAreaStorage.Instance.GetAll()
                .Where(stageArea => stageArea.mapId == stageMapId)
                .Select(stageArea => new ScenarioReplayButtonPlanByArea(stageArea, prefab, scene) as IScenarioReplayButtonPlan)
                .ToList();
        }

        public bool Header { get; protected set; }
        public string HeaderText { get; protected set; }
        public List<IScenarioReplayButtonPlan> Buttons { get; protected set; }
    }
    public class ScenarioReplayUIRoot : MonoBehaviour {
        [SerializeField]
        private ScenarioReplayUIBuilder uiBuilder;

        [SerializeField]
        private ScenarioReplayUICanvas uiCanvas;

        private Action onClose;

        /// <summary>
        /// Init builds the window from the plan and keeps onClose, which Cancel later passes to the
        /// serialized canvas's Hide.
        /// </summary>
        public void Init(IScenarioReplayUIPlan plan, Action onClose) {
            uiBuilder.Build(plan);
            this.onClose = onClose;
        }

        public void Cancel() {
            uiCanvas.Hide(onClose);
        }
    }
}
