/*
 * Test harness that builds the battle result screen outside a battle; Start runs Init and then
 * reports a win to the battle result controller. Init queues four steps in a
 * SequentialAnimationCollection. They load the shared singleton scene, initialize scene
 * transitions and the network, build the player's own info from the latest deck, and initialize
 * the battle controller and result controller. Network setup logs in or creates a user, then
 * refreshes the owned cards, decks and user info caches. Animation blocks produced along the way
 * go into a second collection that runs after the sequence, and onComplete follows it.
 */
using System;
using System.Collections;
using Belretec.Common;
using Belretec.Network;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using UnityEngine;
using Random = UnityEngine.Random;
using AnimationBlockLibrary;

namespace Belretec.Battle.Test
{
    public class BattleResultTest : MonoBehaviour
    {
        [SerializeField] private Singletons singletons;

        public Singletons Singletons
        {
            get { return singletons; }
        }

        public BattleReports battleReports;

        private void Awake()
        {
            Debug.LogError("Please set BATTLERESULTDEBUG!");
        }

        private void Start()
        {
            Init(()=>
            {
                Singletons.battleResultController.GameOver(Common.Enum.BattleResultType.Win);
            });
        }

        private void Init(Action onComplete = null)
        {
            // Each step that takes a callback hands it on, either to a coroutine helper or to
            // InitSelfPlayer's completion.
            var sequence = new SequentialAnimationCollection();
            // Holds the animation blocks from player and controller initialization so they play
            // after all setup steps, not in the middle of them.
            var anim = new SequentialAnimationCollection();
            
            // Assigned by the player step and read by the last step, so those two steps must keep
            // this order.
            Network.API.Models.DeckInfo selfDeck = null;

            sequence.Add((callback) =>
            {
                StartCoroutine(LoadIndependentSingletonMonoBehavioursScene(callback));
            });

            sequence.Add((callback) =>
            {
                // シーン入ったら正規用初期化
                SceneTransitionManager.Instance.Init(ScenePath.BattleResultDebug);

                StartCoroutine(InitNetwork(callback));
            });

            sequence.Add((callback) =>
            {
                // ユーザー情報
                string userName = null;
                // Stays null when the user info cache has no entry, and PlayerInitInfo then
                // receives a null rate.
                int? rate = null;

                // 戦うデッキを取得
                selfDeck = DecksCache.Instance.GetById(DeckInfo.LatestDeckId).Value;
                
                // プレイヤー
                var captains = new System.Collections.Generic.List<BattleCaptainInfo>();
                // One BattleCaptainInfo per deck card, in deck order, pairing the owned card's
                // cardId and exp with the color stored on the deck slot.
                for (var i = 0; i < selfDeck.cards.Count; i++)
                {
                    var deckCardInfo = selfDeck.cards[i];

                    // 戦うカードを取得
                    var c = OwnedCardsCache.Instance.SafeGetById(deckCardInfo.ownedCardId).Value;
                    
                    captains.Add(new BattleCaptainInfo(c.cardId, (Common.Enum.UnitColor)deckCardInfo.color, c.exp));
                }

                // 隊列
                var formation = BattleFormation.Create(selfDeck.GetInitPlacements());

                {
                    // The name comes from the cached user info when present, otherwise from
                    // NetworkMaster's login data.
                    var userRes = UserInfoCache.Instance.SafeGet();
                    if (userRes.IsDefined)
                    {
                        userName = userRes.Value.userInfo.userName;
                    }
                    else
                    {
                        // 作っていない場合は新規ログイン時
                        Debug.LogError("cannot get userInfo. use UserName from LoginData");
                        userName = NetworkMaster.Instance.LoginData.UserName;
                    }



                    // The rate is read from the cache separately; when missing, only a warning is
                    // logged and the rate stays null.
                    var userInfo = UserInfoCache.Instance.SafeGet();
                    if (userInfo.IsDefined)
                    {
                        rate = userInfo.Value.userInfo.rate;
                    }
                    else
                    {
                        Debug.LogWarning("{0} is not updated cache.".Fmt(typeof(UserInfoCache).Name));
                        rate = null;
                    }
                }

                // 自分のプレイヤー情報作る
                var playerInitInfo = new Player.PlayerInitInfo(
                    userName,
                    rate,
                    null, // デッキ数=null だと デッキ数非表示(自分の場合しか情報がないため)
                    captains,
                    formation
                );

                // The player's init animation is queued in anim rather than played here, and
                // callback() then lets the sequence move on.
                Singletons.players.InitSelfPlayer(Singletons, playerInitInfo, (ab) =>
                {
                    anim.Add(ab);

                    callback();
                });
            });

            // バトル初期化
            sequence.Add(() =>
            {
                // リザルトで使わないかも、けど入れとかないとバトルログのTeamIconでぬるぽ
                anim.Add(Singletons.controller.Init(Singletons));

                // Depends on selfDeck from the previous step; the deck's cards are handed to the
                // result controller.
                Singletons.battleResultController.Init(Singletons, battleReports, selfDeck.cards);
            });

            
            
            // Plays the collected animations only after every setup step, then calls onComplete,
            // which is the GameOver call from Start.
            sequence.Execute(() => anim.Execute(onComplete));
        }

        #region Coroutines

        private IEnumerator LoadIndependentSingletonMonoBehavioursScene(Action callback)
        {
            // インデペンデントSingletonMonoBehavioursシーン読み込み
            yield return StartCoroutine(SceneTransitionManager.LoadIndependentSingletonMonoBehavioursSceneAndWait());

            // コールバック
            callback.SafeCall();
        }


        /// <summary>
        /// The caches are filled here before calling back, so the player step can read decks, owned
        /// cards and user info.
        /// </summary>
        private IEnumerator InitNetwork(Action callback)
        {
            // ネットワークの初期化
            NetworkMaster.Instance.Init();

            yield return StartCoroutine(LoginIfNeeded());
            yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                OwnedCardsCache.Instance.UpdateCacheRequest(),
                DecksCache.Instance.UpdateCacheRequest(),
                UserInfoCache.Instance.UpdateCacheRequest()
            ));

            callback.SafeCall();
        }

        /// <summary>
        /// Three cases: already logged in, log in with a stored access token, or create a new user.
        /// The callback runs only on success. InitNetwork passes no callback and waits for this
        /// coroutine to finish, so it continues after a failed login too.
        /// </summary>
        private IEnumerator LoginIfNeeded(Action callback = null)
        {
            
            // Login if needed
            Debug.Log("Testing Login");
            
            // 0. Already logged accessToken not expired
            if (NetworkMaster.Instance.IsLogin)
            {
                Debug.Log($"No need to create new user!\n{NetworkMaster.Instance.LoginData.UserName}\n{NetworkMaster.Instance.LoginData.UserId}\n{NetworkMaster.Instance.LoginData.ConsumerKey}");
                callback.SafeCall();
                yield break;
            }
            
            // 1. ExistAccessToken
            if (NetworkMaster.Instance.LoginData.ExistAccessToken)
            {
                // 1.1 Login with accessToken

                yield return StartCoroutine(NetworkMaster.Instance.Login(()=>
                {
                    Debug.Log($"Login succeeded");
                    callback.SafeCall();
                },()=>
                {
                    Debug.Log($"Login failed");
                }));
            }
            else
            {
                // 2 Create User

                var createUserCoroutine =
                    NetworkMaster.Instance.CreateUser().CoComplete(result =>
                    {
                        // result.Result.id is the id of the newly created user.
                        Debug.Log($"Create new user: id={result.Result.id}");
                        callback.SafeCall();
                    });
                yield return StartCoroutine(createUserCoroutine);
            }
        }
        #endregion
    }
}
