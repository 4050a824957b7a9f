using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Belretec.Common;
using Belretec.Common.UI.SceneTransition;
using Elrezo;

namespace Belretec.Quest
{
    /// <summary>
    /// エリア選択画面(クエストのマップ)
    /// Builds one StageAreaSymbol per area of the current map, zooms towards the tapped area while
    /// its stage select is open, and plays the areas' opening and clear effects.
    /// </summary>
    public class StageAreaSelectUIRoot : Common.UI.UICanvas.UICanvasBehaviour
    {
        private static readonly float ZoomScale = 2f;

        [SerializeField]
        private RectTransform mapRoot = null;           // ズームされるマップ全体

        [SerializeField]
        private Transform areaSymbolsTransform = null;  // エリアシンボルの親

        [SerializeField]
        private Image mapImage = null;                  // マップの下地の画像

        [SerializeField]
        private CanvasGroup canvasGroup = null;

        [SerializeField]
        private List<MapChangeButton> mapChangeButtons = new List<MapChangeButton>();

        [SerializeField]
        private OpenScenarioReplayUIButton scenarioReplayButton = null;

        private IStageStateOwner stateOwner;

        private readonly Dictionary<long, StageAreaSymbol> areaSymbolDic = new Dictionary<long, StageAreaSymbol>();

        private StageAreaSymbol selectedSymbol;

        private bool isShown = false;

        /// <summary>
        /// Counts map builds, so symbols still loading for an older build are dropped.
        /// </summary>
        private int buildCount = 0;

        /// <summary>
        /// The map is built by Show; a map or difficulty change rebuilds it once the owner's state
        /// is updated.
        /// </summary>
        public void Init(IStageStateOwner stateOwner)
        {
            this.stateOwner = stateOwner;
            this.stateOwner.UpdateStateEvent += OnUpdateState;

            foreach (var button in mapChangeButtons)
            {
                button.Init(stateOwner, this);
            }
            if (scenarioReplayButton != null)
            {
                scenarioReplayButton.Init(stateOwner);
            }
        }

        protected void OnDestroy()
        {
            if (stateOwner != null)
            {
                stateOwner.UpdateStateEvent -= OnUpdateState;
            }
        }

        public AnimationBlockLibrary.AnimationBlock Show()
        {
            isShown = true;
            return BuildMap(stateOwner.CurrentMapId);
        }

        /// <summary>
        /// Plays the pending effects one area at a time: opening first, then clear.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock ShowAdditionalEffect()
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
                foreach (var symbol in areaSymbolDic.OrderBy(pair => pair.Key).Select(pair => pair.Value))
                {
                    anim.Add(symbol.ShowNewOpen());
                }
                foreach (var symbol in areaSymbolDic.OrderBy(pair => pair.Key).Select(pair => pair.Value))
                {
                    anim.Add(symbol.ShowClearEffect());
                }
                anim.Execute(callback);
            });
        }

        public AnimationBlockLibrary.AnimationBlock BlockRaycast()
        {
            return new AnimationBlockLibrary.SingleAnimation(() => canvasGroup.blocksRaycasts = false);
        }

        public AnimationBlockLibrary.AnimationBlock UnblockRaycast()
        {
            return new AnimationBlockLibrary.SingleAnimation(() => canvasGroup.blocksRaycasts = true);
        }

        /// <summary>
        /// Centres the map on the tapped area's zoom target; with no area tapped the map is only
        /// scaled.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock ZoomIn()
        {
            return new AnimationBlockLibrary.SingleAnimation(() =>
            {
                var target = selectedSymbol != null ? selectedSymbol.ZoomTargetPos : Vector2.zero;
                mapRoot.localScale = Vector3.one * ZoomScale;
                mapRoot.anchoredPosition = -target * ZoomScale;
                canvasGroup.blocksRaycasts = false;
            });
        }

        public AnimationBlockLibrary.AnimationBlock ZoomOut()
        {
            return new AnimationBlockLibrary.SingleAnimation(() =>
            {
                mapRoot.localScale = Vector3.one;
                mapRoot.anchoredPosition = Vector2.zero;
                canvasGroup.blocksRaycasts = true;
                selectedSymbol = null;
            });
        }

        /// <summary>
        /// The area select is the first screen of the quest scene, so back leaves the scene.
        /// </summary>
        public void OnClickBackButton()
        {
            SceneTransitionManager.Instance.PopScene(
                loadingScreen: NowLoadingFadeScreen.OpenNowLoadingScreen(true));
        }

        public void StartChangeMapAnimation(long mapId)
        {
            stateOwner.OnChangeMap(mapId);
        }

        private void OnUpdateState()
        {
            // Symbols are rebuilt from the refreshed state only once the map is shown.
            if (isShown && StageDataRepository.Instance.IsUpdated)
            {
                BuildMap(stateOwner.CurrentMapId).Execute();
            }
        }

        private void ClearSymbols()
        {
            foreach (var symbol in areaSymbolDic.Values)
            {
                if (symbol != null)
                {
                    Destroy(symbol.gameObject);
                }
            }
            areaSymbolDic.Clear();
            selectedSymbol = null;
        }

        /// <summary>
        /// マップの読み込み: the map image and every area symbol load in parallel. A missing map
        /// leaves the screen empty.
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock BuildMap(long mapId)
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                ClearSymbols();
                var build = ++buildCount;

                var mapOpt = StageDataRepository.Instance.GetMap(mapId);
                if (mapOpt.IsEmpty)
                {
                    callback.SafeCall();
                    return;
                }
                var map = mapOpt.Get();

                var anim = new AnimationBlockLibrary.ParallelAnimationCollection();
                anim.Add(LoadMapImage(map));
                foreach (var area in map.areaList.OrderBy(a => a.data.id))
                {
                    anim.Add(CreateAreaSymbol(area, build));
                }
                anim.Execute(callback);
            });
        }

        private AnimationBlockLibrary.AnimationBlock LoadMapImage(StageMap map)
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                StartCoroutine(AssetFileLoaders.AssetDownloadManager.Instance.LoadAsync<Sprite>(map.data.MapImageFullPath, spriteOpt =>
                {
                    spriteOpt.Foreach(sprite => mapImage.sprite = sprite);
                    callback.SafeCall();
                }));
            });
        }

        /// <summary>
        /// エリアシンボルの作成: a missing area prefab still completes, so the area gets no symbol.
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock CreateAreaSymbol(StageArea area, int build)
        {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                StartCoroutine(AssetFileLoaders.AssetDownloadManager.Instance.LoadAsync<StageAreaInstantiator>(area.data.AreaPrefabFullPath, prefabOpt =>
                {
                    if (prefabOpt.IsNullOrEmpty() || build != buildCount)
                    {
                        callback.SafeCall();
                        return;
                    }

                    var instance = Instantiate(prefabOpt.Get());
                    var symbol = instance.CreateAreaSymbol(areaSymbolsTransform);
                    areaSymbolDic[area.data.id] = symbol;
                    symbol.Init(stateOwner, area, OnTapArea).Execute(callback);
                }));
            });
        }

        private void OnTapArea(StageArea area)
        {
            selectedSymbol = areaSymbolDic.GetValueOpt(area.data.id).GetOrElse((StageAreaSymbol)null);
            stateOwner.OnStageAreaSelected(area);
        }

        public override bool OnSystemBack()
        {
            OnClickBackButton();
            return false;
        }
    }
}
