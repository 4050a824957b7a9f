/*
 * Abstract root of the deck editor screen. Init stores the starting state and subscribes to
 * selection-state changes. Start then refreshes the owned-card, deck, flaunt and user-info caches,
 * applies that state, builds the subclass UI and reports preparation complete. A selection change
 * either builds or refreshes the palette before opening the back panel, or opens the bench. Update
 * watches the animator to play a sound on open transitions. The other methods read five-slot card
 * lists from DecksCache and FlauntCardsCache, and save decks, flaunt decks and their names,
 * refreshing the matching cache before reporting a save result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belretec.Card.UI.Selection;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using Elrezo.Concurrent;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Belretec.Card.UI.DeckEditor
{
    /// <summary>
    /// デッキエディター
    /// </summary>
    public abstract class DeckEditorRoot : SelectUIPrefabRoot<DeckEditorRoot, DeckEditorChildRoot,
        PaletteView, DeckEditorSelectManager>, IHomeSingletonMonoBehaviour
    {
        /// <summary>
        /// ボタンの無効色
        /// </summary>
        public static readonly Color DisabledButtonColor = Color.gray;

        /// <summary>
        /// ボタンの有効色
        /// </summary>
        public static readonly Color EnabledButtonColor = Color.white;

        /// <summary>
        /// 武将吹き出し用Situation
        /// </summary>
        private static readonly List<Situation> Situations = new List<Situation>()
        {
            Situation.CardDeckEntry
        };

        /// <summary>
        /// パレット画面の各ボタンのRoot
        /// </summary>
        [SerializeField] public RectTransform paletteTitleParentTransform;

        /// <summary>
        /// パレットの親要素のTransform
        /// </summary>
        [SerializeField] private RectTransform paletteParentTransform;

        /// <summary>
        /// ヘッダー部分のTransform コンテンツタイトルが載る
        /// </summary>
        [SerializeField] private RectTransform headerAreaTransform;

        /// <summary>
        /// アニメーター
        /// </summary>
        [SerializeField] private Animator deckEditorAnimator;

        /// <summary>
        /// 遊べるフレームを黒く覆う用のGraphicCast
        /// </summary>
        [SerializeField] private GraphicCast interactShutter;

        /// <summary>
        /// このアニメーション開始であればSEを鳴らす
        /// </summary>
        private int StateHashOfBackOpen = Animator.StringToHash("CloseToOpenBack");

        /// <summary>
        /// このアニメーション開始であればSEを鳴らす
        /// </summary>
        private int StateHashOFrontOpen = Animator.StringToHash("CloseToOpen");

        /// <summary>
        /// 前回のアニメーションのハッシュ値
        /// </summary>
        private int previousAnimationStateHash;

        /// <summary>
        /// パレット表示の初期化完了フラグ
        /// </summary>
        private bool isPaletteInitialized;

        /// <summary>
        /// インスタンス
        /// </summary>
        public new static DeckEditorRoot Instance => OneSceneSingletonMonoBehaviourInstanceGetter<DeckEditorRoot>.GetInstance();

        public abstract bool IsFavoriteMode { get; }

        /// <summary>
        /// DeckEditorState
        /// </summary>
        public override int DefaultState => DeckEditorState.Undefined;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(int defaultStateFromCaller)
        {
            // The value is only applied by Start after the cache refresh, so Init must run before
            // that refresh ends for this state to be used.
            CurrentState = defaultStateFromCaller;
            // Each call to Init adds another subscription to onSelectionStateChanged.
            selectionManager.onSelectionStateChanged += OnSelectionStateChanged;
        }

        /// <summary>
        /// Context側（パレット／ベンチ ならアニメーションを制御
        /// </summary>
        private void OnSelectionStateChanged(int newState)
        {
            // The back panel opens only when the new value equals DeckEditorState.Versus. Any
            // other value opens the bench and clears IsOpenBack.
            if (newState == DeckEditorState.Versus)
            {
                // IsOpenBack is set only from the completion callback, so the open animation
                // starts once the palette has been built or refreshed.
                InitializePaletteIfNeed(() => { deckEditorAnimator.SetBool("IsOpenBack", true); });
            }
            else
            {
                OnOpenBench();
                deckEditorAnimator.SetBool("IsOpenBack", false);
            }
        }

        /// <summary>
        /// ベンチを開いたときの処理
        /// </summary>
        protected abstract void OnOpenBench();

        /// <summary>
        /// 武将１覧カードの初期化処理
        /// </summary>
        private IEnumerator Start()
        {
            // The four cache update requests go to WrappedSequentialCR, and Start yields until
            // that coroutine ends, so ChangeState and InstantiateUI run only afterwards.
            yield return StartCoroutine(
                // キャッシュの初期化
                NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                    OwnedCardsCache.Instance.UpdateCacheRequest(),
                    DecksCache.Instance.UpdateCacheRequest(),
                    FlauntCardsCache.Instance.UpdateCacheRequest(),
                    UserInfoCache.Instance.UpdateCacheRequest()
                )
            );
            ChangeState(CurrentState);
            // UI表示
            InstantiateUI();

            // Reached only after the caches, the state and the UI are all set up.
            CompletePreparation();
        }

        /// <summary>
        /// UI表示
        /// </summary>
        protected abstract void InstantiateUI();

        /// <summary>
        /// 武将一覧の初期化（パレット）
        /// </summary>
        private void InstantiatePaletteScrollView()
        {
            // Palette settings: the item counter is on, marginTop is 400, and the sort and filter
            // buttons are parented to the header area instead of the list.
            var scrollParams = new CardScrollViewParameters();
            scrollParams.counterEnabled = true;
            scrollParams.marginTop = 400f;
            scrollParams.sortAndFilterButtonParent = headerAreaTransform;
            InstantiateMainScrollView(scrollParams, paletteParentTransform);
        }

        /// <summary>
        /// 状態ごとのRootAnimatorのセット
        /// </summary>
        protected override void SetChildRoot()
        {
            // Adds one child state component to this GameObject for each of the seven
            // DeckEditorState constants, keyed by that constant.
            childDictionary.Add(DeckEditorState.Undefined, gameObject.AddComponent<DeckEditorUndefinedState>());
            childDictionary.Add(DeckEditorState.CardMenu, gameObject.AddComponent<DeckEditorNormalState>());
            childDictionary.Add(DeckEditorState.Versus, gameObject.AddComponent<DeckEditorPreparationVersusState>());
            childDictionary.Add(DeckEditorState.VersusByCode, gameObject.AddComponent<DeckEditorPreparationVersusByCodeState>());
            childDictionary.Add(DeckEditorState.Siege, gameObject.AddComponent<DeckEditorPreparationSiegeState>());
            childDictionary.Add(DeckEditorState.Quest, gameObject.AddComponent<DeckEditorPreparationQuestState>());
            childDictionary.Add(DeckEditorState.MyPage, gameObject.AddComponent<DeckEditorMyPageState>());
        }

        /// <summary>
        /// 状態変更（アニメーションステート）の再生 + 決定音
        /// </summary>
        private void Update()
        {
            // Polls animator layer 0 every frame. Comparing fullPathHash with the previous frame's
            // value makes the sound play once when a state is entered, not on every frame spent in
            // it.
            var info = deckEditorAnimator.GetCurrentAnimatorStateInfo(0);
            if (info.fullPathHash == previousAnimationStateHash) return;
            previousAnimationStateHash = info.fullPathHash;
            // shortNameHash is compared with hashes of the bare state names, so the two open
            // states match wherever they sit in the state machine.
            var hash = info.shortNameHash;
            if (hash == StateHashOfBackOpen || hash == StateHashOFrontOpen)
            {
                SoundConst.MoveUISEPath.Play();
            }
        }

        /// <summary>
        /// 武将カットインの再生
        /// 2タイ以上出るかもしれないので、cardIdで渡す必要がある
        /// </summary>
        public static void PlayDeckEntryVoice(long cardId)
        {
            // The method is static, so the coroutine runs on CoroutineRunner rather than on an
            // editor instance. Each call creates its own voice for the given card id.
            CoroutineRunner.Instance.SafeStartCoroutine(
                CaptainVoice.CreateCR(
                    cardId,
                    () => TalkStorage.Search(cardId, Situations),
                    (captainVoice) =>
                    {
                        // The second argument to Play destroys the voice's GameObject when Play
                        // invokes it, removing the object created for this call.
                        captainVoice.Play(
                            Situation.CardDeckEntry,
                            () => { Destroy(captainVoice.gameObject); }
                        );
                    }
                )
            );
        }

        /// <summary>
        /// ベンチを開いたときにパレットを初期化
        /// </summary>
        private void InitializePaletteIfNeed(Action onComplete)
        {
            // Only the first call builds the palette. Later calls just refresh the existing scroll
            // view and pass onComplete straight to it.
            if (isPaletteInitialized)
            {
                UpdateMainScrollView(onComplete);
            }
            else
            {
                StartCoroutine(InitializePalette(onComplete));
            }
        }
        
        /// <summary>
        /// ベンチを開いたときにパレットを初期化
        /// </summary>
        private IEnumerator InitializePalette(Action onComplete)
        {
            // The shutter stays enabled from here until the refresh callback below has fired.
            interactShutter.enabled = true;
            InstantiatePaletteScrollView();
            // This callback is the only place that sets isPaletteInitialized, and the loop below
            // checks it once per frame. If the callback never comes, the coroutine keeps waiting
            // and the shutter stays enabled.
            UpdateMainScrollView(() => { isPaletteInitialized = true; });
            while (!isPaletteInitialized)
            {
                yield return null;
            }

            interactShutter.enabled = false;
            onComplete();
        }

        /// <summary>
        /// デッキ編集中のベンチオブジェクトを使う場合
        /// </summary>
        public List<long?> GetOwnedCardIdListByDeckId(long deckId)
        {
            // Always returns exactly five entries, where index i holds the owned card for colour
            // i, or null.
            var list = new List<long?>();
            var opt = DecksCache.Instance.SafeGetById(deckId);
            
            // When no deck with this id is cached, the result is five nulls, so callers still get
            // one entry per slot.
            if (opt.IsEmpty)
            {
                for (var i = 0; i < 5; i++)
                {
                    list.Add(null);
                }

                return list;
            }

            var deckInfo = opt.Get();
            // Example: cached cards with colour 0 (id 101) and colour 2 (id 205) give [101, null,
            // 205, null, null].
            for (var i = 0; i < 5; i++)
            {
                list.Add(GetOwnedCardIdFromDeckInfo(deckInfo, i));
            }

            return list;
        }

        /// <summary>
        /// Returns the ownedCardId of the first card whose colour matches and ignores later cards
        /// of the same colour. Returns null when none match.
        /// </summary>
        private long? GetOwnedCardIdFromDeckInfo(DeckInfo deckInfo, int colorId)
        {
            foreach (var deckCard in deckInfo.cards)
            {
                if (deckCard.color != colorId) continue;
                return deckCard.ownedCardId;
            }

            return default;
        }

        /// <summary>
        /// デッキを保存する
        /// </summary>
        public void SaveDeck(
            long deckId,
            List<long> ownedCardIds,
            Action<Result<SetDeckParamsResponseInfo>> callback
        )
        {
            // deckId is narrowed by an int cast, so it must fit in the int range.
            var future = NetworkMaster.Instance.UserCardManager.SetDeckParams((int) deckId,
                1, ownedCardIds);
            StartCoroutine(
                future.CoComplete(
                    res =>
                    {
                        // DecksCache is refreshed before the callback runs, so the callback reads
                        // the refreshed cache. It receives the save result res, and the refresh
                        // result is discarded.
                        StartCoroutine(
                            DecksCache.Instance.UpdateCache(_ => { callback(res); })
                        );
                    }
                )
            );
        }

        /// <summary>
        /// デッキ名を保存する
        /// </summary>
        public void SaveDeckName(long deckId, string name, Action<Result> callback)
        {
            // Unlike SaveDeck, no cache is refreshed here, and the rename result goes straight to
            // the callback. deckId is narrowed to int the same way.
            var future =
                NetworkMaster.Instance.UserCardManager.DeckRename((int) deckId, name);
            StartCoroutine(
                future.CoComplete(callback)
            );
        }

        /// <summary>
        /// 表示用の武将カードIDのリストを取得する
        /// </summary>
        public List<long?> GetOwnFlauntCardIdList()
        {
            // Has the same five-slot shape as GetOwnedCardIdListByDeckId, but is built from the
            // cached flaunt cards. Returns five nulls when nothing is cached.
            var list = new List<long?>();
            var opt = FlauntCardsCache.Instance.SafeGet();

            if (opt.IsEmpty)
            {
                for (var i = 0; i < 5; i++)
                {
                    list.Add(null);
                }

                return list;
            }

            var cards = opt.Get().cards;
            for (var i = 0; i < 5; i++)
            {
                list.Add(GetFlauntCardIdFromDeckCardInfo(cards, i));
            }

            return list;
        }

        /// <summary>
        /// 表示用デッキコールバックにの武将のIDを返す
        /// </summary>
        private long? GetFlauntCardIdFromDeckCardInfo(
            List<DeckCardInfo> cards,
            int colorId
        )
        {
            // The first card with the matching colour wins. The result is null when no card has
            // that colour.
            foreach (var deckCard in cards)
            {
                if (deckCard.color != colorId) continue;
                return deckCard.ownedCardId;
            }

            return default;
        }

        /// <summary>
        /// 表示用デッキを保存する
        /// </summary>
        public void SaveFlaunt(
            List<long> cardIds,
            Action<Result<SetFlauntDeckResponseInfo>> callback
        )
        {
            var future = NetworkMaster.Instance.UserCardManager.SetFlauntParams(cardIds);
            StartCoroutine(
                future.CoComplete(
                    res =>
                    {
                        // FlauntCardsCache is refreshed before the callback, so
                        // GetOwnFlauntCardIdList called from it reflects this refresh. Only the
                        // save result is passed on.
                        StartCoroutine(
                            FlauntCardsCache.Instance.UpdateCache(_ => { callback(res); })
                        );
                    }
                )
            );
        }

        /// <summary>
        /// 表示用デッキ名を保存する
        /// </summary>
        public void SaveFlauntName(string newName,
            Action<Result<ModifyFlauntDeckNameResponseInfo>> callback)
        {
            // The rename coroutine runs on this object and hands its result to callback directly,
            // with no cache refresh.
            StartCoroutine(NetworkMaster.Instance.UserManager.ModifyFlauntNameEnumerator(newName, callback));
        }
    }
}
