/*
 * Runs the card encyclopedia screen. Start waits for EncyclopediaCache to refresh, creates the
 * card scroll view and fills it with every enabled card id from CardStorage. It reports
 * preparation complete when the scroll view finishes initialising, and sets the message shown for
 * an empty list. Cards missing from the cache stay in the list, and ShowCardDetail opens details
 * only for cached cards.
 */
using System.Collections;
using Belretec.Card.UI.CardDetail;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using Belretec.Home;
using Belretec.Network.API.Models.Responses;
using UnityEngine;

namespace Belretec.Card.UI.Encyclopedia
{
    public class EncyclopediaRoot : CardUIPrefabRoot<EncyclopediaRoot, EncyclopediaChildRoot, EncyclopediaScrollView>, IHomeSingletonMonoBehaviour
    {
        /// <summary>
        /// 図鑑にひとりのカードも登録されていない状態のメッセージ
        /// </summary>
        private const string EmptyScrollViewMessage = "該当する武将がいません";

        [SerializeField]
        private RectTransform scrollViewTransform;

        [SerializeField]
        private RectTransform titleTransform;

        [SerializeField]
        private EncyclopediaScrollCounter scrollCounterPrefab;

        [SerializeField]
        private RectTransform emptyScrollViewMessageParent;

        public static EncyclopediaRoot Instance => OneSceneSingletonMonoBehaviourInstanceGetter<EncyclopediaRoot>.GetInstance();

        public override int DefaultState => EncyclopediaState.Normal;

        private IEnumerator Start()
        {
            // The refresh must finish first, because the item builders and ShowCardDetail check
            // this cache to decide whether a card can be viewed.
            yield return StartCoroutine(EncyclopediaCache.Instance.UpdateCache(null));
            InstantiateUI();

            // All enabled cards are listed, not only cached ones. CompletePreparation is passed as
            // the scroll view's init-finished callback.
            mainScrollView.Init(
                CardStorage.Instance.GetAllEnabledIdList(),
                new ScrollViewInitParameter()
                    .IgnoreFPS()
                    .SetCallbackInitFinished(CompletePreparation));
            mainScrollView.SetEmptyScrollViewMessage(emptyScrollViewMessageParent, EmptyScrollViewMessage);
        }

        private void InstantiateUI()
        {
            InstantiateScrollView();
        }

        private void InstantiateScrollView()
        {
            var scrollViewParam = new CardScrollViewParameters();
            // The built-in counter is turned off, and the counter prefab is created under the same
            // transform below.
            scrollViewParam.counterEnabled = false;
            mainScrollView = CardScrollInstantiater.InstantiateCardScrollView(
                scrollViewTransform,
                mainScrollViewPrefab,
                scrollViewParam
                );
            scrollViewParam.counter = PrefabInstantiater.Create<CardScrollCounter>(scrollCounterPrefab.gameObject, scrollViewTransform);
        }

        public void ShowCardDetail(long cardId)
        {
            // Does nothing for cards absent from EncyclopediaCache.
            if (EncyclopediaCache.Instance.Exists(cardId))
            {
                CardDetailUI.OpenByCardId(cardId, gameObject.scene);
            }
        }

        /// <summary>
        /// 状態ごとのRootAnimatorのセット
        /// </summary>
        protected override void SetChildRoot()
        {
            childDictionary.Add(EncyclopediaState.Normal, gameObject.AddComponent<EncyclopediaNormalState>());
        }
    }
}
