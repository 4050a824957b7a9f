/*
 * Runs the summon entrance screen as a state machine with initial, summoning and result child
 * roots. Start refreshes six caches, builds a GachaEntranceModel from them, picks the category to
 * show and initializes the UI, then enters the initial state and flags IsPrepared. A draw leaves
 * through StartSummonEffect, which swaps to the effect scene in twin mode; the swap's callback
 * runs RestartSummonEntrance, which restores state from the SummonResult and enters the result
 * state.
 */
using System.Collections;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.SceneTransition;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using Belretec.Summon.UI.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Summon.UI.Entrance
{
    public class SummonEntranceRoot : StatePatternRoot<SummonEntranceRoot, SummonEntranceChildRoot>, IBackButtonOwner, IHomeButtonOwner,
        IHomeSingletonMonoBehaviour,IPlaneUIStarter
    {
        [SerializeField] public SummonEntranceUI summonEntranceUI;
        [SerializeField] public SummonEntranceConfirmWindowUI confirmWindowUI;
        [SerializeField] public SummonEntranceResultWindowUI resultWindowUI;
        /// <summary>
        /// Holds the encyclopedia snapshot taken before a draw; StartSummonEffect copies it into
        /// the SummonResult and RestartSummonEntrance writes it back.
        /// </summary>
        public NewCardDetector newCardDetector = new NewCardDetector();
        
        private SummonResult summonResult;
        private GachaEntranceModel entranceModel;
        public static SummonEntranceRoot Instance => OneSceneSingletonMonoBehaviourInstanceGetter<SummonEntranceRoot>.GetInstance();
        
        public override int DefaultState => SummonEntranceState.Initial;
        public SummonResult SummonResult => summonResult;

        private IEnumerator Start()
        {
            var updateCacheCoroutine =  StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                UserStatusCache.Instance.UpdateCacheRequest(),
                EncyclopediaCache.Instance.UpdateCacheRequest(),
                AllEventsCache.Instance.UpdateCacheRequest(),
                OwnedItemsCache.Instance.UpdateCacheRequest(),
                GachaStatusesCache.Instance.UpdateCacheRequest(),
                OwnedCardsCache.Instance.UpdateCacheRequest()
            ));
            
            // Thumbnail preparation runs while the cache requests are still in flight.
            ThumbnailCardAssets.Instance.Prepare();
                
            // The model is built only after this wait because GachaEntranceModel and the category
            // and gacha models it creates read the refreshed caches in their constructors.
            yield return updateCacheCoroutine;
            
            entranceModel = new GachaEntranceModel();

            // A category id passed in the plane UI argument replaces the unspecified default;
            // SpeficiedGachaCategory still falls back when that category has no available gacha.
            var categoryId = SummonEntranceArg.UnspecifiedCategoryId;
            var arg = SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene).GetUIArgument<SummonEntranceArg>();
            if (arg.IsDefined)
            {
                categoryId = arg.Get().gachaCategoryId;
            }

            // InitAsync reports completion through the callback, so the loop below waits for the
            // flag even after the yielded coroutine ends; the two window Init calls run in
            // between.
            var summonEntranceInitialized = false;
            yield return summonEntranceUI.InitAsync(entranceModel, SpeficiedGachaCategory(categoryId), ()=>summonEntranceInitialized = true);
            
            confirmWindowUI.Init();
            resultWindowUI.Init();
            while (!summonEntranceInitialized)
            {
                yield return null;
            }
            
            ChangeState(SummonEntranceState.Initial);
            
            // Set last, so IsPrepared turns true only after the initial state has been entered.
            completedLoading = true;
        }

        private bool completedLoading;

        public bool IsPrepared => completedLoading;

        public void ClickBackButton()
        {
             CurrentChild.ClickBackButton();
        }

        public void ClickHomeButton()
        {
            CurrentChild.ClickHomeButton();
        }

        /// <summary>
        /// The SummonResult built here goes both to the scene swap and, through the swap's
        /// callback, to RestartSummonEntrance, so both sides read the same object.
        /// </summary>
        public void StartSummonEffect(long gachaCategoryId, long gachaId, DrawGachaResponseInfo drawGachaResponseInfo)
        {
            var summonResult = new SummonResult(gachaCategoryId, gachaId, drawGachaResponseInfo, newCardDetector.EncyclopediaBackup);
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinSwapScene(NowLoadingFadeScreen.OpenNowLoadingScreen(),summonResult,() =>
            {
                StartCoroutine(RestartSummonEntrance(summonResult));
            },null);
        }

        /// <summary>
        /// Each state's child root is added as a component on this object and keyed by its
        /// SummonEntranceState value; OnStateChanged looks up the new state in this dictionary.
        /// </summary>
        protected override void SetChildRoot()
        {
            childDictionary.Add(SummonEntranceState.Initial, gameObject.AddComponent<SummonEntranceInitialChildRoot>());
            childDictionary.Add(SummonEntranceState.Result, gameObject.AddComponent<SummonEntranceResultChildRoot>());
            childDictionary.Add(SummonEntranceState.Summoning, gameObject.AddComponent<SummonEntranceSummoningChildRoot>());
            
            StateChanging += OnStateChanged;
        }
        
        protected void OnStateChanged(int currentState, int newState)
        {
            childDictionary[newState].OnChangeState(this);
        }

        private IEnumerator RestartSummonEntrance(SummonResult summonResult)
        {
            BGMConst.Home.Play();
            this.summonResult = summonResult;
            
            // Writing the pre-draw snapshot from the result back into newCardDetector keeps its
            // backup matched to the draw being shown.
            newCardDetector.EncyclopediaBackup = summonResult.encycropediaBeforeDraw;
            var categoryId = SpeficiedGachaCategory(summonResult.gachaCategoryId);
            yield return summonEntranceUI.Refresh(categoryId);
            ChangeState(SummonEntranceState.Result);
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading();
        }

        /// <summary>
        /// Returns defaultCategoryId when that category exists and has an available gacha;
        /// otherwise returns the available category with the latest startDate, or 0 if no category
        /// has an available gacha. Example: with the default unavailable and available categories
        /// starting on 1 March and 5 April, the April one is returned.
        /// </summary>
        private long SpeficiedGachaCategory(long defaultCategoryId)
        {
            var defaultCategory = entranceModel.categoryList.Find(c => c.gachaCategoryId == defaultCategoryId);
            if (defaultCategory != null && defaultCategory.HasAvailableGacha())
            {
                return defaultCategoryId;
            }
            
            // minimumTime starts at the earliest DateTime, so the scan begins below any real start
            // date.
            long specifiedId = 0;
            var minimumTime = GachaEntranceModel.MinimumStartDate;
            
            var count = entranceModel.categoryList.Count;
            for (int i = 0; i < count; i++)
            {
                if (!entranceModel.categoryList[i].HasAvailableGacha())
                {
                    continue;
                }

                if (entranceModel.categoryList[i].startDate.After(minimumTime))
                {
                    specifiedId = entranceModel.categoryList[i].gachaCategoryId;
                    minimumTime = entranceModel.categoryList[i].startDate;
                }
            }

            return specifiedId;
        }
    }
}
