/*
 * Drives the deck and navigation buttons of the my-page in one of two modes. LateStart sets up the
 * viewer's own page with a deck. LateStartForOtherPlayer sets up a visit to another user. Each
 * mode stores either deckId or userId, and the push handlers read those fields, returning early
 * while the one they need is still null. UpdateDisplay can be called again later to change the
 * shown deck name.
 */
using Belretec.Card.UI.DeckEditor;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Common.UI.SceneTransition;
using Belretec.Home;
using Belretec.Island;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.MyPage {
    public class ButtonsBuilder : MonoBehaviour {
        [SerializeField] private GameObject selectDeckArea;
        [SerializeField] private GameObject battleLogButton;
        [SerializeField] private GameObject changeDeckButton;
        [SerializeField] private GameObject islandButton;

        [SerializeField] private RectTransform marblePlateParent;
        [SerializeField] private Text deckNameText;
        
        /// <summary>
        /// Set by LateStartForOtherPlayer and by UpdateDisplay respectively; null means that mode
        /// has not been set up yet.
        /// </summary>
        private long? userId;
        private int? deckId;

        public void LateStart(int deckId) {
            battleLogButton.SetActive(true);
            changeDeckButton.SetActive(true);
            selectDeckArea.SetActive(true);
            islandButton.SetActive(false);

           // The plate is created only on the owner's page; the other-player setup skips it.
           MarblePlateInstantiater.CreatePlate(marblePlateParent);

           UpdateDisplay(deckId);
        }

        public void UpdateDisplay(int deckId) {
            this.deckId = deckId;
            // The flaunt deck takes its fixed name from MyPageUIRoot instead of a DecksCache
            // entry, so it is checked first.
            var deckName = deckId == MyPageUIRoot.FlauntDeckId
                ? MyPageUIRoot.FlauntDeckName
                : DecksCache.Instance.GetDeckName(deckId);

            UIUtility.SetOmittedText(deckNameText, deckName);
        }

        public void LateStartForOtherPlayer(long userId) {
            this.userId = userId;
            battleLogButton.SetActive(false);
            changeDeckButton.SetActive(false);
            selectDeckArea.SetActive(false);
            islandButton.SetActive(false);
        }

        public void OnPushPreviousDeck() {
            MyPageUIRoot.Instance.SelectPreviousDeck();
        }

        public void OnPushNextDeck () {
            MyPageUIRoot.Instance.SelectNextDeck();
        }

        public void OnPushDeckSelect() {
            if (deckId == null) { return; }
            // The flaunt deck opens the favorite selection through a transition, while a normal
            // deck pushes the deck editor with its id.
            if (deckId.Value == MyPageUIRoot.FlauntDeckId) {
                PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.SelectFavorite, gameObject.scene, null);
            }
            else {
                SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene)
                    .PushUI(PlaneUIName.DeckEditor, new DeckEditorUIArgument(deckId.Value));
            }
        }

        public void OnPushButtleLog() {
            PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.BattleLog, gameObject.scene, null);
        }

        public void OnPushOtherPlayerIsland() {
            if (userId == null) {
                return;
            }
            // Opens the island scene in friend mode for the visited user, behind a now-loading
            // fade screen.
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(ScenePath.Island, NowLoadingFadeScreen.OpenNowLoadingScreen(true), new IslandSceneArgument(IslandSceneMode.Friend, (long)userId), null, null);
        }
    }
}
