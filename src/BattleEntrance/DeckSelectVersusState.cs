/*
 * Child state for the versus match. Back pops to the battle entrance UI, home returns home, and
 * deck edit opens the versus preparation UI. Attack goes straight to the matchmaking waiting
 * screen.
 */
using Belretec.Card.UI.Composition;
using Belretec.Common;
using Belretec.Common.UI.SceneTransition;
using Belretec.Home;
using Belretec.MatchMaking;

namespace Belretec.BattleEntrance
{
    public class DeckSelectVersusState : DeckSelectChildRoot
    {

        public override void OnClickBack()
        {
            SingletonMonoBehaviour<PlaneParentUIRoot>
                .GetInstance(this.gameObject.scene)
                .PopUI(PlaneUIName.BattleEntrance, null);
        }

        public override void OnClickHome()
        {
            PlaneParentUIRoot.TransitionAndOpenHomeUI(this.gameObject.scene);
        }

        /// <summary>
        /// The multi matchmaking argument is created with no settings and handed to the waiting
        /// screen.
        /// </summary>
        public override void OnClickAttack()
        {
            var arg = new MatchMakingArgumentMulti();
            MatchMakeWaitingScreen.OpenMatchMakeWaitingScreen(arg);
        }

        public override void OnClickDeckEdit()
        {
            PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.PrepartionVersus, this.gameObject.scene);
        }

        /// <summary>
        /// Opens the composition UI and records in its argument that the transition came from
        /// versus deck select.
        /// </summary>
        public override void OnClickCardComposite()
        {
            var arg = new CardCompositionUIArgument(TransitionFrom.DeckSelectForVersus);
            PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.Composition, this.gameObject.scene, arg);
        }

        /// <summary>
        /// Pushes the island scene behind a loading screen, with a home argument that names the
        /// versus deck select UI.
        /// </summary>
        public override void OnClickOwnedTileSell()
        {
            var homeArg = new HomeSceneArgument(PlaneUIName.DeckSelectForVersus);

            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(ScenePath.Island,
                NowLoadingFadeScreen.OpenNowLoadingScreen(), sceneArg: homeArg);
        }

        /// <summary>
        /// Versus battles cost zero, so the ration dialog in DeckSelectRoot does not appear unless
        /// the ration count is negative.
        /// </summary>
        public override int GetBattleCost()
        {
            return 0;
        }

    }
}
