/*
 * Loads the profile screen and saves edits to it. Start reads the opening argument to pick the
 * state. For another player it runs the info and deck builders for that player's id; otherwise it
 * refreshes four caches in sequence, restores the last deck used on this page and builds for that
 * deck. It then places the subtitle and snapshots the name and comment. SaveName and SaveComment
 * compare against the snapshots, validate, send the change, then commit or restore. Deck browsing
 * cycles through slots 0 to 5.
 */
using System.Collections;
using Belretec.Card.UI.CardDetail;
using Belretec.Card.UI.DeckEditor;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Island;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.User;
using Elrezo;
using Elrezo.Concurrent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belretec.MyPage
{
    /// <summary>
    /// Root of the profile screen. Own profile runs in the Normal state with editable name and
    /// comment; another player's profile runs in OtherPlayer and is read-only.
    /// </summary>
    public class MyPageUIRoot : UIPrefabRoot<MyPageUIRoot, MyPageUIChildRoot>, IHomeSingletonMonoBehaviour, IPlaneUIStarter
    {
        private const string SubTitle = "あなたの情報を閲覧することができます";
        public const int FlauntDeckId = 0;
        public const string FlauntDeckName = "お気に入りデッキ";

        [SerializeField] private RectTransform titleTransform;

        [SerializeField] private MyPlayerInfoBuilder myPlayerInfoBuilder;
        [SerializeField] private DeckInfoBuilder deckInfoBuilder;
        [SerializeField] private ButtonsBuilder buttonsBuilder;

        /// <summary>
        /// Set only from the opening argument; it stays 0 when there is none.
        /// </summary>
        private long playerId;
        /// <summary>
        /// The deck slot currently shown, 0 to 5; it is 0 unless a last-use record exists.
        /// </summary>
        private int deckId;
        
        private readonly int defaultState = MyPageState.Normal;
        public static MyPageUIRoot Instance => OneSceneSingletonMonoBehaviourInstanceGetter<MyPageUIRoot>.GetInstance();
        public override int DefaultState => defaultState;
        public int DeckId => deckId;

        /// <summary>
        /// Text that was last loaded or successfully saved; used to skip unchanged saves and to
        /// restore the field when a save fails.
        /// </summary>
        private string beforeChangeName;
        private string beforeChangeComment;

        private bool isPrepared = false;

        private IEnumerator Start() {
            // Without an argument the page opens in Normal and playerId stays 0.
            var arg = SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene).GetUIArgument<MyPageUIArgument>();
            if (arg.IsDefined) {
                CurrentState = arg.Get().state;
                playerId = arg.Get().otherUserId;
            }
            else {
                CurrentState = MyPageState.Normal;
            }

            var subTitle = SubTitle;
            if (CurrentState == MyPageState.OtherPlayer) {
                // The builders run one after another; the buttons builder is synchronous and goes
                // last.
                yield return StartCoroutine(myPlayerInfoBuilder.LateStartForOtherPlayer(playerId));
                yield return StartCoroutine(deckInfoBuilder.LateStartForOtherPlayer(playerId));
                buttonsBuilder.LateStartForOtherPlayer(playerId);

                // Another player's page gets an empty subtitle.
                subTitle = string.Empty;
            }
            else {
                // The four caches are refreshed in sequence and finish before any builder reads
                // them.
                yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                    DecksCache.Instance.UpdateCacheRequest(),
                    UserInfoCache.Instance.UpdateCacheRequest(),
                    OwnedTilesCache.Instance.UpdateCacheRequest(),
                    FlauntCardsCache.Instance.UpdateCacheRequest()
                ));

                // The stored id is narrowed to int; with no stored record, deckId stays 0.
                var latestDeckDataOption = LastUseDeckStorage.Instance.GetDataById(LastUseDeckData.MyPage);
                if (latestDeckDataOption.IsDefined) {
                    deckId = (int)latestDeckDataOption.Get().lastUseDeckId;
                }

                yield return StartCoroutine(myPlayerInfoBuilder.LateStart());
                yield return StartCoroutine(deckInfoBuilder.LateStart(deckId));
                buttonsBuilder.LateStart(deckId);
            }

            InstantiateUI(subTitle);

            // The snapshots are taken after the builders fill the fields, so the loaded values
            // count as unchanged.
            beforeChangeName = PlayerNameOnUI;
            beforeChangeComment = CommentOnUI;
            // Set last, so IsPrepared is true only once loading and the snapshots are done.
            isPrepared = true;
        }

        private void InstantiateUI(string subTitle) {
            CommonUIInstantiater.SubTitle(titleTransform, subTitle);
        }

        /// <summary>
        /// Adds one child component per MyPageState value to this GameObject and keys it by that
        /// value.
        /// </summary>
        protected override void SetChildRoot() {
            childDictionary.Add(MyPageState.Normal, gameObject.AddComponent<MyPageNormal>());

            childDictionary.Add(MyPageState.OtherPlayer, gameObject.AddComponent<MyPageOtherPlayer>());
            
            childDictionary.Add(MyPageState.OpenDeckSelect, gameObject.AddComponent<MyPageOpenDeck>());
        }
        
        public bool IsPrepared => isPrepared;
        
        /// <summary>
        /// Adding 5 modulo 6 steps back one slot without going negative: 0 becomes 5 and 3 becomes
        /// 2.
        /// </summary>
        public void SelectPreviousDeck() {
            deckId += 5;
            deckId %= 6;
            UpdateDisplay();
        }

        /// <summary>
        /// Wraps forward, so 5 becomes 0.
        /// </summary>
        public void SelectNextDeck() {
            deckId += 1;
            deckId %= 6;
            UpdateDisplay();
        }

        private void UpdateDisplay() {
            deckInfoBuilder.UpdateDeckData(deckId);
            buttonsBuilder.UpdateDisplay(deckId);
        }
        
        // 依存がるからこれはココ
        private string PlayerNameOnUI {
            get => myPlayerInfoBuilder.playerName.text;
            set => myPlayerInfoBuilder.playerName.text = value;
        }

        private string CommentOnUI {
            get => myPlayerInfoBuilder.comment.text;
            set => myPlayerInfoBuilder.comment.text = value;
        }

        public void SaveName() {
            // Only the own page saves; other states return without touching the field.
            if (CurrentState != MyPageState.Normal) { return; }
            
            var newUserName = PlayerNameOnUI;
            // An unchanged name sends no request and leaves the field enabled.
            if (beforeChangeName == newUserName) { return; }

            // The field stays disabled while validation or the request runs, and DoAfterSaveName
            // turns it back on.
            myPlayerInfoBuilder.playerName.enabled = false;

            // On a validation failure the validator's message is shown and the field reverts; the
            // empty new name is never stored because success is false.
            if (!UserUtility.ValidateUserName(newUserName, out var message)) {
                // 入力が正しくない
                DoAfterSaveName(false, message, string.Empty);
                return;
            }
            
            // The callback runs when the request completes; the success text is built but never
            // shown, since DoAfterSaveName opens a dialog only on failure.
            StartCoroutine(NetworkMaster.Instance.UserManager.ModifyNameEnumerator(newUserName, (result) => {
                var resultMessage = result.Success ? "名前を変更しました。" : "名前の変更に失敗しました。";
                DoAfterSaveName(result.Success, resultMessage, newUserName);
            }));
        }

        /// <summary>
        /// On success the field is enabled at once and the new name becomes the snapshot. On
        /// failure a dialog opens, the field stays disabled until that dialog closes, and the text
        /// reverts to the snapshot immediately.
        /// </summary>
        private void DoAfterSaveName(bool success, string message, string newUserName) {
            if (success) {
                myPlayerInfoBuilder.playerName.enabled = true;
            }
            else {
                PopUp.OpenDialog(message, gameObject.scene, () => { myPlayerInfoBuilder.playerName.enabled = true; });
            }

            if (success){
                beforeChangeName = newUserName;
            }
            else {
                PlayerNameOnUI = beforeChangeName;
            }
        }

        /// <summary>
        /// Same flow as SaveName, using ValidateComment, ModifyCommentEnumerator and the comment
        /// field.
        /// </summary>
        public void SaveComment() {
            if (CurrentState != MyPageState.Normal) { return; }
            
            var newComment = CommentOnUI;
            if (beforeChangeComment == newComment) { return; }

            myPlayerInfoBuilder.comment.enabled = false;

            if (!UserUtility.ValidateComment(newComment, out var message)) {
                // 入力が正しくない
                DoAfterSaveComment(false, message, string.Empty);
                return;
            }
            
            StartCoroutine(NetworkMaster.Instance.UserManager.ModifyCommentEnumerator(newComment, (result) => {
                var resultMessage = result.Success ? "コメントを変更しました。" : "コメントの変更に失敗しました。";
                DoAfterSaveComment(result.Success, resultMessage, newComment);
            }));
        }

        /// <summary>
        /// Mirrors DoAfterSaveName for the comment field and its snapshot.
        /// </summary>
        private void DoAfterSaveComment(bool success, string message, string newComment) {
            if (success) {
                myPlayerInfoBuilder.comment.enabled = true;
            }
            else {
                PopUp.OpenDialog(message, gameObject.scene, () => { myPlayerInfoBuilder.comment.enabled = true; });
            }
            
            if (success){
                beforeChangeComment = newComment;
            }
            else {
                CommentOnUI = beforeChangeComment;
            }
        }

    }
}
