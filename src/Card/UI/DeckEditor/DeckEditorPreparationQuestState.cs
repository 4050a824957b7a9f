/*
 * Preparation state for quests: back cancels any active selection, and otherwise saves the deck
 * and pops back to the previous scene with its saved data behind a loading screen.
 */
namespace Belretec.Card.UI.DeckEditor
{
    using Belretec.Common;
    using Belretec.Common.UI.SceneTransition;
    using Belretec.Constants;
    using UnityEngine;

    public class DeckEditorPreparationQuestState : DeckEditorPreparationState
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
                // The scene pop is passed as the save callback, so it runs only after the deck is
                // saved or when nothing needed saving.
                base.SaveDeck(() => OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PopSceneWithSavedData(NowLoadingFadeScreen.OpenNowLoadingScreen(true), null));
            }
        }
    }
}
