/*
 * Handles the deck select screen when it is reached from a quest. SetParameter stores the stage,
 * scenario and card ids that the other methods read, so it must be called before any button is
 * handled. Attack starts match making with the stage and scenario. Deck edit, card composition and
 * tile sale move to another scene and pass a stage select argument with showDeckSelect set, which
 * carries the stage id along. Back reopens the quest plane UI, and home returns to the home UI.
 */
using Belretec.Card.UI.Composition;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Home;
using Belretec.MatchMaking;
using Belretec.Quest;
using JetBrains.Annotations;
using UnityEngine;
using NowLoadingFadeScreen = Belretec.Common.UI.SceneTransition.NowLoadingFadeScreen;

namespace Belretec.BattleEntrance
{
    [UsedImplicitly]
    public class DeckSelectQuestState : DeckSelectChildRoot
    {
        private long stageId;
        private long scenarioId;
        private long cardId;

        public override void OnClickBack()
        {
            SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene).OpenUI(PlaneUIName.Quest);
        }

        public override void OnClickHome()
        {
            PlaneParentUIRoot.TransitionAndOpenHomeUI(gameObject.scene);
        }

        public override void OnClickAttack()
        {
            // Only the stage and scenario ids go into the match making argument.
            var matchArg = new MatchMakingArgumentSingle();
            matchArg.stageId = stageId;
            matchArg.scenarioId = scenarioId;
            MatchMakeWaitingScreen.OpenMatchMakeWaitingScreen(matchArg);
        }

        public override void OnClickDeckEdit()
        {
            // The plane scene opens the quest preparation UI with no extra argument, and the quest
            // argument travels alongside it.
            var planeArg = new HomeSceneArgument(PlaneUIName.PrepartionQuest, null);

            var questArg = new StageSelectSceneArgument();
            questArg.stageId = stageId;
            questArg.showDeckSelect = true;

            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(
                ScenePath.Plane,
                NowLoadingFadeScreen.OpenNowLoadingScreen(),
                planeArg,
                questArg);
        }

        public override void OnClickCardComposite()
        {
            var arg = new CardCompositionUIArgument(TransitionFrom.DeckSelectForQuest);
            var planeArg = new HomeSceneArgument(PlaneUIName.Composition, arg);

            var questArg = new StageSelectSceneArgument();
            questArg.stageId = stageId;
            questArg.showDeckSelect = true;

            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(
                ScenePath.Plane,
                NowLoadingFadeScreen.OpenNowLoadingScreen(),
                planeArg,
                questArg);
        }

        public override void OnClickOwnedTileSell()
        {
            var questArg = new StageSelectSceneArgument();
            questArg.stageId = stageId;
            questArg.showDeckSelect = true;

            // The Island scene gets no plane argument; only the quest argument is passed.
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(
                ScenePath.Island,
                NowLoadingFadeScreen.OpenNowLoadingScreen(),
                null,
                questArg);
        }

        public override int GetBattleCost()
        {
            // Looks up the cost by stage id; a stage with no entry costs 0. For example, an entry
            // with a quantity of 5 returns 5.
            var stageCost = BaseStorage<StageCostStorage, StageCostData>.Instance.GetDataById(stageId);
            if (stageCost.IsEmpty)
            {
                // データがなかったら
                return 0;
            }
            else
            {
                var stageCostData = stageCost.Get();
                // The assertion only logs when the cost type is not a ration; the quantity is
                // returned either way.
                Debug.AssertFormat(stageCostData.treasureType ==
                              (int)TreasureEnum.Ration, "cost is not ration!!");
                return stageCostData.quantity;
            }
        }

        public void SetParameter(long stageId, long scenarioId, long cardId)
        {
            this.stageId = stageId;
            this.scenarioId = scenarioId;
            this.cardId = cardId;
        }
    }
}
