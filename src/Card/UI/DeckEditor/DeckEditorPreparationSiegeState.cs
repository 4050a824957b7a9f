/*
 * Preparation state for sieges: back cancels any active selection, and otherwise saves the deck
 * and pops back to the previous scene with its saved data behind a loading screen.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Common;
    using Belretec.Common.UI.SceneTransition;
    using Belretec.Constants;
    using UnityEngine;

    public class DeckEditorPreparationSiegeState : DeckEditorPreparationState
    {
        public override void ClickBackButton()
        {
            int state = DeckEditorRoot.Instance.selectionManager.State;
            if (state != Selection.SelectionState.None)
            {
                DeckEditorRoot.Instance.selectionManager.ChangeStateNone();
            }
            else
            {
                // The scene pop is passed as the save callback, so a failed deck save keeps the
                // user on this screen.
                base.SaveDeck(() => OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PopSceneWithSavedData(NowLoadingFadeScreen.OpenNowLoadingScreen(true), null));
            }
        }
    }
}
