/*
 * Child state for a versus match by code. Back pops to the battle entrance UI, home returns home,
 * and deck edit opens the preparation UI for versus by code. Attack opens the pin code popup
 * instead of starting matchmaking directly, and the popup's own buttons then create or join a
 * room.
 */
using Belretec.Card.UI.Composition;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.SceneTransition;
using Belretec.Home;

namespace Belretec.BattleEntrance
{
	public class DeckSelectVersusByCodeSutate : DeckSelectChildRoot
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

		public override void OnClickAttack()
        {
            PinCodeBattlePopUpUI.OpenCanvas(this.gameObject.scene);
		}

		public override void OnClickDeckEdit()
		{
			PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.PrepartionVersusByCode, this.gameObject.scene);
		}

		public override void OnClickCardComposite()
		{
			var arg = new CardCompositionUIArgument(TransitionFrom.DeckSelectForVersus);
			PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.Composition, this.gameObject.scene, arg);
		}

		/// <summary>
		/// Pushes the island scene behind a loading screen, with a home argument that names this
		/// deck select UI.
		/// </summary>
		public override void OnClickOwnedTileSell()
		{
			var homeArg = new HomeSceneArgument(PlaneUIName.DeckSelectForVersusByCode);

			OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(ScenePath.Island,
				NowLoadingFadeScreen.OpenNowLoadingScreen(), sceneArg: homeArg);
		}

		/// <summary>
		/// Zero cost means the ration check in DeckSelectRoot fails only when the ration count is
		/// negative.
		/// </summary>
		public override int GetBattleCost()
		{
			return 0;
		}
	}
}
