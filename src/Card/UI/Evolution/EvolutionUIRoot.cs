/*
 * Root of the evolution screen. Start refreshes the owned card cache, builds the decorative frame,
 * resets the shared variables and target panel, and waits for the scroll view before marking
 * itself prepared. The evolve button runs ConfirmEvolution, which checks gold and card data,
 * builds the predicted post-action card and shows a comparison. Confirming calls the server for
 * evolution or limit break, or takes the tutorial evolution result when not logged in. On success
 * the evolution effect plays in the twin scene, then the screen restarts with a result popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belretec.Card.Effect;
using Belretec.Card.Effect.Evolution;
using Belretec.Card.UI.CardDetail;
using Belretec.Card.UI.Comparizon;
using Belretec.Card.UI.PowerupResult;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.UI.SceneTransition;
using Belretec.Common.Utils;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Home.Tutorial;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Tutorial;
using Elrezo;
using Elrezo.Concurrent;
using UnityEngine;
using UnityEngine.SceneManagement;
using OwnedCardsCache = Belretec.Common.Cache.BaseCache<Belretec.Common.Cache.OwnedCardsCache, Belretec.Network.API.Models.Responses.OwnedCardsResponseInfo>;

namespace Belretec.Card.UI.Evolution
{
    /// <inheritdoc cref="IHomeSingletonMonoBehaviour" />
    /// <inheritdoc cref="IPlaneUIStarter" />
    /// <summary>
    ///     進化UI。
    /// </summary>
    public class EvolutionUIRoot : UIPrefabRoot<EvolutionUIRoot, EvolutionUIChildRoot>, IHomeSingletonMonoBehaviour, IPlaneUIStarter
    {
        /// <summary>
        /// Resolved through the one-scene singleton getter, so scroll items and responders reach
        /// the same root and its Variables.
        /// </summary>
        public static EvolutionUIRoot Instance => OneSceneSingletonMonoBehaviourInstanceGetter<EvolutionUIRoot>.GetInstance();

        public override int DefaultState => EvolutionState.Normal;

        /// <summary>
        ///     UI全体を囲む四角形。これ以外のものがここからはみ出さないようにする。
        /// </summary>
        [SerializeField] private RectTransform frameTransform;

        /// <summary>
        ///     タイトル「進化ばしょ」。
        /// </summary>
        [SerializeField] private RectTransform titleTransform;

        /// <summary>
        ///    カード一覧の上部のプレート。
        /// </summary>
        [SerializeField] private RectTransform topPlateTransform;

        /// <summary>
        ///     カード一覧の下部のプレート。
        /// </summary>
        [SerializeField] private RectTransform bottomPlateTransform;
        
        /// <summary>
        ///     進化/突破実行ボタン。
        /// </summary>
        [SerializeField] private EvolutionButton evolutionButton;

        /// <summary>
        ///     ターゲットUI。
        /// </summary>
        [SerializeField] private EvolutionTargetUIRoot targetUI;

        /// <summary>
        /// 確認時に表示するプレハブ
        /// </summary>
        [SerializeField] private GameObject confirmPrefab;

        /// <summary>
        /// Shared selection state, read by the scroll builders, the responders and this root.
        /// </summary>
        public EvolutionUIVariables Variables => variables;

        /// <summary>
        /// 初期化が終わったか？
        /// </summary>
        public bool IsPrepared => isPrepared;

        /// <summary>
        /// 変数を参照したいとき用。
        /// </summary>
        [SerializeField] private EvolutionUIVariables variables;

        /// <summary>
        /// カードのスクロールビュー。
        /// </summary>
        [SerializeField] private EvolutionUIScrollViewRoot scrollViewRoot;

        /// <summary>
        /// 初期化が終わったか?
        /// </summary>
        private bool isPrepared;

        /// <summary>
        /// 初期化
        /// </summary>
        private IEnumerator Start()
        {
            // The cache refresh must finish first, because the variables and the scroll items look
            // up owned cards by id in it.
            yield return CoroutineRunner.Instance.SafeStartCoroutinesParallel(new List<IEnumerator> { OwnedCardsCache.Instance.UpdateCache() });

            // UI初期化。
            InstantiateUI();
            variables.Init();
            targetUI.Init();

            // The handler is attached after Init, so it is not yet a listener while Init resets
            // the values.
            variables.SelectedOwnedCard.Changing += OnSelectedOwnedCard;

            var isInitFinished = false;

            // The loop below polls the flag once per frame until the scroll view's finish callback
            // sets it.
            scrollViewRoot.Init(variables, new ScrollViewInitParameter().IgnoreFPS().SetCallbackInitFinished(() => isInitFinished = true));

            while (!isInitFinished)
            {
                yield return null;
            }

            // Other code can read IsPrepared to know that the cache, variables and scroll view are
            // ready.
            isPrepared = true;
        }

        /// <summary>
        /// UIを生成する。
        /// </summary>
        private void InstantiateUI()
        {
            // Builds the fixed frame under frameTransform: a top bar, left and right pillars
            // shortened at the top, a white top plate, and a half-gray bottom plate with grass
            // decorations on two opposite corners and normal ones on the other two.
            CardScrollInstantiater.ScrollTopBar(frameTransform);
            var leftCardListPillar = CommonUIInstantiater.LeftCardListPillar(frameTransform);
            AdjustShortPillar(leftCardListPillar, RectTransform.Edge.Left);

            var rightCardListPillar = CommonUIInstantiater.RightCardListPillar(frameTransform);
            AdjustShortPillar(rightCardListPillar, RectTransform.Edge.Right);

            MarblePlateInstantiater.CreatePlate(topPlateTransform)
                .SetWhiteColor();
            var bottomPlateUISet = MarblePlateInstantiater.CreatePlate(bottomPlateTransform)
                .SetHalfGrayColor();

            CornerDecorationInstantiater
                .CreateDecoration(bottomPlateUISet.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
                .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass)
                .SetHalfGrayColor();
        }

        /// <summary>
        /// Pins the pillar's pivot to its bottom edge: left or right for those edges, centered
        /// otherwise. It then reduces the height by 12. With pivot y at 0, the bottom stays put and
        /// only the top moves down.
        /// </summary>
        private void AdjustShortPillar(RectTransform pillar, RectTransform.Edge edgePosition)
        {
            var pivot = new Vector2(0.5f, 0f);
            if (edgePosition == RectTransform.Edge.Left)
            {
                pivot.x = 0f;
            }
            else if (edgePosition == RectTransform.Edge.Right)
            {
                pivot.x = 1f;
            }

            pillar.pivot = pivot;
            var sizeDelta = pillar.sizeDelta;
            sizeDelta.y -= 12;
            pillar.sizeDelta = sizeDelta;
        }

        /// <summary>
        /// 子クラスを取得し、<see cref="UIPrefabRoot{TSingleton,TChildRootType}.childDictionary" />に登録する。
        /// </summary>
        protected override void SetChildRoot()
        {
            // Only the Normal state is registered, matching DefaultState; the child component is
            // added to this same GameObject.
            childDictionary.Add(EvolutionState.Normal, gameObject.AddComponent<EvolutionUINormalState>());
        }

        /// <summary>
        /// Builds the card as it would look after the action, keeping id, exp, rarity points and
        /// lock flag. Evolution swaps in the evolved card's id and keeps the limit level. Limit
        /// break keeps the card id and takes the next limit-break rarity id, or 0 when there is
        /// none. The result is empty if the card data cannot be found.
        /// </summary>
        private Option<OwnedCardInfo> GetAfterEvolutionData(EvolutionActionType type, OwnedCardInfo info)
        {
            return info.CardData.Map(cardData =>
            {
                if (type == EvolutionActionType.Evolution)
                {
                    // 進化先のデータ。
                    return cardData.EvolvedCardData.Map(newCardData => new OwnedCardInfo(info.id, newCardData.id, info.exp, info.rarityPoint, info.locked, info.limitLevelRarityId)).Get();
                }
                // 進化後の状態。
                return new OwnedCardInfo(info.id, info.cardId, info.exp, info.rarityPoint, info.locked, info.NextLimitBreakRarityData.Map(r => r.id).GetOrElse(0));
            });
        }

        /// <summary>
        /// 【進化確認ボタン】から呼ばれるやつ。
        /// 進化ボタンが押されたときのメソッド。
        /// 本当に進化するか確認するポップアップを表示する。
        /// </summary>
        public void ConfirmEvolution()
        {
            // Nothing happens without a selected card, or when the selected card allows neither
            // action.
            if (variables.SelectedOwnedCard.Value == null)
            {
                return;
            }

            if (variables.EvolutionType.Value == EvolutionActionType.Unavailable)
            {
                return;
            }

            // The gold check runs first, then ValidateDate. Each calls the next step only when it
            // passes, and shows its own dialog otherwise.
            ValidateGold(() =>
            {
                ValidateDate(() =>
                {
                    // スクロールを止める
                    scrollViewRoot.StopScroll();

                    // 進化・突破後データを作成する
                    var owned = GetAfterEvolutionData(variables.EvolutionType.Value, variables.SelectedOwnedCard.Value);
                    // An empty prediction, meaning the card data is missing, ends the flow without
                    // a dialog.
                    if (owned.IsEmpty)
                    {
                        return;
                    }

                    if (variables.EvolutionType.Value == EvolutionActionType.Evolution)
                    {
                        CardComparisonUI.Open(ComparizonType.Evolution, variables.SelectedOwnedCard.Value, owned.Get(), gameObject.scene, () =>
                        {
                            // Not being logged in is treated as the tutorial, where the evolved
                            // card comes from the tutorial controller instead of the server.
                            if (!NetworkMaster.Instance.IsLogin)
                            {
                                EvolveInTutorial();
                            }
                            else
                            {
                                Evolve();
                            }
                        }, null);
                    }
                    else
                    {
                        // Limit break has no tutorial branch and always goes through the server
                        // call.
                        CardComparisonUI.Open(ComparizonType.LimitBreak, variables.SelectedOwnedCard.Value, owned.Get(), gameObject.scene, LimitBreak, null);
                    }
                });
            });
        }

        /// <summary>
        /// 【本当に進化する？OK】から呼ばれる。
        /// 進化を実行する。
        /// </summary>
        public void Evolve()
        {
            if (variables.SelectedOwnedCard.Value == null)
            {
                return;
            }

            // The new card info starts as null and is filled in by the callback from the server
            // response.
            var evolutionResult = new EvolutionResult(variables.SelectedOwnedCard.Value, null);
            // The server call runs as a coroutine on this component, so it stops if this
            // GameObject is destroyed or deactivated.
            StartCoroutine(NetworkMaster.Instance.UserCardManager.EvolutionEnumerator(evolutionResult.oldTargetInfo.id, CreateEvolutionCallback(evolutionResult)));
        }

        /// <summary>
        /// 【本当に進化する？OK】から呼ばれる。
        /// チュートリアルでの進化を実行する。
        /// </summary>
        public void EvolveInTutorial()
        {
            // No server call: the new card info is taken from the tutorial controller, and success
            // handling runs at once.
            var evolutionResult = new EvolutionResult(variables.SelectedOwnedCard.Value, TutorialProgressController.Instance.GetEvolutionNewTargetOwnedCardInfo());
            SucceedInEvolution(evolutionResult);
        }
        
        /// <summary>
        /// 【突破する？OK】から呼ばれる。
        /// カードを突破する。
        /// </summary>
        public void LimitBreak()
        {
            if (variables.SelectedOwnedCard.Value == null)
            {
                return;
            }

            var limitBreakResult = new EvolutionResult(variables.SelectedOwnedCard.Value, null);
            // Same flow as Evolve, but it calls the limit-break endpoint and uses its own callback
            // type.
            StartCoroutine(NetworkMaster.Instance.UserCardManager.LimitBreakEnumerator(limitBreakResult.oldTargetInfo.id, CreateLimitBreakCallback(limitBreakResult)));
        }

        /// <summary>
        /// 進化と突破のAPIのコールバックを生成する。
        /// </summary>
        /// <param name="evolutionResult">進化結果情報</param>
        /// <returns>コールバック</returns>
        private Action<Result<EvolutionResponseInfo>> CreateEvolutionCallback(EvolutionResult evolutionResult)
        {
            // On success, the server's new owned card fills in the result and success handling
            // runs. On failure, ErrorHandling gets two actions: the first opens an error dialog
            // for the error code and passes CompleteEvolution to it, and the second runs
            // CompleteEvolution directly.
            return result =>
            {
                if (result.Success)
                {
                    evolutionResult.newTargetInfo = result.Result.newOwnedCardInfo;
                    SucceedInEvolution(evolutionResult);

                    return;
                }

                result.ErrorHandling(errorCode =>
                {
                    CommonDialog.OpenErrorDialogL(errorCode, gameObject.scene, CompleteEvolution);
                }, CompleteEvolution);
            };
        }

        /// <summary>
        /// 進化と突破のAPIのコールバックを生成する。
        /// </summary>
        /// <param name="evolutionResult">進化結果情報</param>
        /// <returns>コールバック</returns>
        private Action<Result<LimitBreakResponseInfo>> CreateLimitBreakCallback(EvolutionResult evolutionResult)
        {
            // Mirrors CreateEvolutionCallback for the limit-break response type.
            return result =>
            {
                if (result.Success)
                {
                    evolutionResult.newTargetInfo = result.Result.newOwnedCardInfo;
                    SucceedInEvolution(evolutionResult);

                    return;
                }

                result.ErrorHandling(errorCode =>
                {
                    CommonDialog.OpenErrorDialogL(errorCode, gameObject.scene, CompleteEvolution);
                }, CompleteEvolution);
            };
        }

        /// <summary>
        /// 進化するのに成功したときに呼ばれる。
        /// </summary>
        /// <param name="evolutionResult">進化結果情報</param>
        private void SucceedInEvolution(EvolutionResult evolutionResult)
        {
            if (IsSkipEvolutionEffect())
            {
                OpenResultPopup(evolutionResult, () => { });
                return;
            }

            // The effect scene gets the old and new card info and is swapped in behind a
            // now-loading screen. The callback runs after the swap and restarts this screen, using
            // the tutorial restart when not logged in.
            var argument = new CardEvolutionEffectArgument(evolutionResult.oldTargetInfo, evolutionResult.newTargetInfo);
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinSwapScene(NowLoadingFadeScreen.OpenNowLoadingScreen(false), argument, () =>
            {
                if (!NetworkMaster.Instance.IsLogin)
                {
                    RestartInTutorial(evolutionResult);
                }
                else
                {
                    RestartNormally(evolutionResult);
                }
            }, null);
        }
        
        /// <summary>
        /// 通常の再起動を行う。
        /// </summary>
        private void RestartNormally(EvolutionResult evolutionResult = null)
        {
            // Restores the home BGM and closes the loading screen left by the scene swap, then
            // shows the result popup when a result is given.
            BGMConst.Home.Play();
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading(null);
            if (evolutionResult != null)
            {
                OpenResultPopup(evolutionResult, null);
            }

            // Resetting the variables clears the selection and the action type, and the scroll
            // view is rebuilt from the current state.
            variables.Init();
            targetUI.Init();
            scrollViewRoot.Init(variables, new ScrollViewInitParameter().IgnoreFPS().SetCallbackInitFinished(() => { }));
        }

        /// <summary>
        /// チュートリアルのための再起動を行う。
        /// </summary>
        private void RestartInTutorial(EvolutionResult evolutionResult)
        {
            // チュートリアル進行フラグを立ててホームをセットアップする。
            TutorialProgressController.Instance.CacheDummyInfosForEvolutionResult();
            // Tutorial data and the home tutorial are set up first, then the same restart as the
            // normal path runs.
            HomeTutorialUI.Instance.InitAndPlayEvolutionResult();
            RestartNormally(evolutionResult);
        }

        /// <summary>
        /// 演出をスキップするか？
        /// </summary>
        /// <returns></returns>
        private bool IsSkipEvolutionEffect()
        {
            return false;
        }

        /// <summary>
        /// 進化結果ポップアップを開く。
        /// </summary>
        /// <param name="evolutionResult">進化結果情報</param>
        /// <param name="onOk">OKを押したとき呼ばれるメソッド</param>
        private void OpenResultPopup(EvolutionResult evolutionResult, Action onOk)
        {
            // Shows the old and new card info in the shared power-up result UI as an evolution
            // result; limit breaks reach this same popup.
            PowerupResultUI.OpenPowerupResult(PowerupResultType.Evolution, evolutionResult.oldTargetInfo, evolutionResult.newTargetInfo, gameObject.scene, null);
        }

        /// <summary>
        /// 進化処理が完了したことを知らせる。
        /// </summary>
        private void CompleteEvolution()
        {
        }

        /// <summary>
        /// 選択中のワンエルIDが変化したとき呼ばれる。
        /// </summary>
        /// <param name="selectedOwnedCard">選択中のワンエル</param>
        private void OnSelectedOwnedCard(OwnedCardInfo selectedOwnedCard)
        {
            // Each change of the selected card updates both the target panel and the evolve
            // button.
            targetUI.SetCard(selectedOwnedCard);
            evolutionButton.Init(selectedOwnedCard);
        }

        /// <summary>
        /// ゴールドを検証する。進化ボタンから呼ばれる。
        /// </summary>
        private void ValidateGold(Action OnValidateOK)
        {
            // Compares the selected rarity's cost with the user's gold: evolutionGold for
            // evolution and limitBreakCost for limit break. Example: a cost of 500 with 300 gold
            // shows the shortage dialog, and equal amounts pass. Missing rarity data also counts
            // as a shortage.
            UserStatusCache.Instance.UnsafeGet(userStatus =>
            {
                if (variables.SelectedOwnedCard.Value.RarityData.Map(rarity =>
                    {
                        var cardusingGold = variables.EvolutionType.Value == EvolutionActionType.Evolution
                            ? rarity.evolutionGold
                            : rarity.limitBreakCost;
                        return cardusingGold <= userStatus.userStatusInfo.userTreasureInfo.gold;
                    }).GetOrElse(false))
                {
                    OnValidateOK.SafeCall();
                }
                else
                {
                    CommonDialog.OpenDialog("ゴールドが不足しています。", gameObject.scene, null);
                }
            });
        }

        /// <summary>
        /// 選択しているカードから通信切れかどうか確認
        /// </summary>
        /// <param name="OnValidateOK"></param>
        private void ValidateDate(Action OnValidateOK)
        {
            // Only limit breaks are checked. If the selected card already has an evolved card in
            // the card data, a dialog appears, and closing it restarts the screen without running
            // the next step. Evolution always goes straight through.
            if (variables.EvolutionType.Value == EvolutionActionType.LimitBreak)
            {
                var owned = variables.SelectedOwnedCard.Value;
                if (owned.CardData.Map(cardData => cardData.EvolvedCardData.IsDefined).GetOrElse(false))
                {
                    CommonDialog.OpenDialog("データに更新があったため\n再読み込みを行います", gameObject.scene, () => RestartNormally(null));
                    return;
                }
                OnValidateOK.SafeCall();
                return;
            }
            OnValidateOK.SafeCall();
        }
    }
}
