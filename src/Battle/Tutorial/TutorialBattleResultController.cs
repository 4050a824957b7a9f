/*
 * Plays the end-of-battle step for the story tutorial battle. A resign request is refused: it logs
 * an error and calls the callback at once. Otherwise a talk scenario chosen by win or loss is
 * played. When the talk ends, BattleResultRepository is filled with locally built result data and
 * isSync is set. The resultCallback installed in Awake moves the tutorial to the composition step,
 * using the captain handed to Create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AnimationBlockLibrary;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Tutorial;

namespace Belretec.Battle.Tutorial
{
    /// <summary>
    /// ストーリー中のチュートリアルバトル終了時に表示する遷移先
    /// </summary>
    public class TutorialBattleResultController : BattleResultController
    {
        /// <summary>
        /// Assigned only in Create, after Awake has already run. It picks the reward cards, the
        /// after-battle cards and the captain passed to the composition step.
        /// </summary>
        private FirstCaptain firstCaptain;

        /// <summary>
        /// A direct cast, so this throws InvalidCastException whenever the shared controller is not
        /// a TutorialController.
        /// </summary>
        private TutorialController Controller
        {
            get { return (TutorialController)Singletons.controller; }
        }

        public static TutorialBattleResultController Create(FirstCaptain firstCaptain)
        {
            var prefab = Resources.Load<GameObject>("Prefabs/Battle/BattleResult/TutorialBattleResult");
            // Instantiate runs Awake before this returns, so firstCaptain is still unset while
            // Awake runs.
            var obj = GameObject.Instantiate(prefab).GetComponent<TutorialBattleResultController>();
            obj.firstCaptain = firstCaptain;
            return obj;
        }

        private void Awake()
        {
            // The lambda reads firstCaptain when it is invoked, not when it is created, so the
            // value set later in Create is the one used. The stored state is updated before
            // composition starts.
            resultCallback = () =>
            {
                TutorialStatusStorage.Instance.UpdateState(TutorialState.TutorialComposition);
                TutorialProgressController.Instance.StartTutorialComposition(firstCaptain);
            };
        }

        /// <summary>
        /// In the non-resign path, completion is signalled through isSync once the talk sequence
        /// finishes.
        /// </summary>
        protected override void ShowResult(BattleResultType resultType, bool sendResign, Action callback)
        {
            // チュートリアルなのでResignはしない
            if (sendResign)
            {
                Debug.LogError("Don't resign in Tutorial");
                callback.SafeCall();
                return;
            }

            var seq = new SequentialAnimationCollection();
            seq.Add(ResultTalk(resultType));
            seq.Execute(() =>
            {
                // Results are registered before isSync is set, so anything waiting on isSync sees
                // a filled repository.
                RegisterResultsToRepository(resultType);
                isSync = true;
            });
        }

        /// <summary>
        /// 会話データを表示する
        /// </summary>
        private AnimationBlock ResultTalk(BattleResultType resultType)
        {
            // The block completes only when its callback fires, after the talk has advanced. The
            // win and lose branches differ only in scenario and in the count given to Next (5
            // versus 4). The touch effect stays visible while the player steps through the talk.
            return new SingleAnimation(callback =>
            {
                var battleTalkUI = BattleTutorialTalkUI.OpenCanvas(this.gameObject.scene);

                var talkRoot = battleTalkUI.GetComponent<BattleTutorialTalkRoot>();

                if (BattleResult.Win((int)resultType))
                {
                    StartCoroutine(Wrapper(talkRoot.InitAsync(Scenario.TutorialBattleWin), () =>
                    {
                        Controller.effectMaster.ShowTouchEffect();
                        talkRoot.Next(5, () =>
                        {
                            Controller.effectMaster.HideTouchEffect();
                            callback.SafeCall();
                        }, true);
                    }));
                }
                else
                {
                    StartCoroutine(Wrapper(talkRoot.InitAsync(Scenario.TutorialBattleLose), () =>
                    {
                        Controller.effectMaster.ShowTouchEffect();
                        talkRoot.Next(4, () =>
                        {
                            Controller.effectMaster.HideTouchEffect();
                            callback.SafeCall();
                        }, true);
                    }));
                }
            });
        }

        /// <summary>
        /// Yielding the inner enumerator makes Unity run it to completion as a nested coroutine.
        /// Only after that is callback invoked, so Next is never called before InitAsync finishes.
        /// </summary>
        private System.Collections.IEnumerator Wrapper(System.Collections.IEnumerator routine, Action callback)
        {
            yield return routine;
            callback();
        }

        /// <summary>
        /// リザルト登録
        /// </summary>
        private void RegisterResultsToRepository(BattleResultType resultType)
        {
            BattleResultRepository.Instance.ResultModel = CreateTutorialBattleResultModel(resultType);
            BattleResultRepository.Instance.CaptainStatusList = CreateTutorialCaptainStatusList(resultType);

            // The before list comes from the inherited selfOwnedCards. The after list comes from
            // tutorial storage.
            BattleResultRepository.Instance.SetBeforeCaptains(selfOwnedCards);
            BattleResultRepository.Instance.UpdateAfterCaptain(CreateAfterCaptain(resultType));
        }

        private BattleResultModel CreateTutorialBattleResultModel(BattleResultType resultType)
        {
            // One reward entry per card that storage returns for firstCaptain; an empty card list
            // gives a reward model with no treasures.
            var rewardTreasures = TutorialDeckCardStorage.Instance.GetRewardCards(firstCaptain).Select(a => CreateRewardTreasureInfo(a)).ToList();
            var rewards = new BattleRewardModel(rewardTreasures);
            // All other result fields are fixed: no second reward model, an empty event record
            // list and a false flag.
            return new BattleResultModel(resultType, 100, 0, rewards, Elrezo.Option<BattleRewardModel>.None(), new List<Belretec.Network.API.Models.BattleEventRecordInfo>(), false);
        }

        private Belretec.Network.API.Models.RewardTreasureInfo CreateRewardTreasureInfo(Network.API.Models.OwnedCardInfo cardInfo)
        {
            // Only the card part is filled from cardInfo, with exp cast to int. The tile and item
            // parts are null, and the first three arguments are fixed literals.
            var treasureInfo = new Belretec.Network.API.Models.TreasureInfo(
                3,
                28,
                1,
                new Belretec.Network.API.Models.TreasureCardInfo(cardInfo.cardId, (int)cardInfo.exp, cardInfo.rarityPoint),
                (Belretec.Network.API.Models.TreasureTileInfo)null,
                (Belretec.Network.API.Models.TreasureItemInfo)null
            );

            return new Belretec.Network.API.Models.RewardTreasureInfo(
                treasureInfo,
                false,
                (Belretec.Network.API.Models.OwnedTileAppendInfo)null,
                cardInfo
            );
        }

        private List<Belretec.Network.API.Models.CaptainStatusInfo> CreateTutorialCaptainStatusList(BattleResultType resultType)
        {
            // Always a new empty list; resultType is ignored.
            return new List<Belretec.Network.API.Models.CaptainStatusInfo>();
        }

        private List<Network.API.Models.OwnedCardInfo> CreateAfterCaptain(BattleResultType resultType)
        {
            // Ignores resultType, so a win and a loss yield the same after-battle cards.
            return TutorialDeckCardStorage.Instance.GetOwnedCardsAfterBattle(firstCaptain);
        }
    }
}
