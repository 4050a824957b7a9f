/*
 * Sets up the home scene. It starts the home BGM and launches the refresh of the caches. It then
 * opens the plane UI chosen by the scene argument, without waiting for the refresh, and runs the
 * tutorial if the scene was entered with a tutorial argument. After the refresh finishes, it picks
 * one owned card and preloads its detail image. The card's id is kept for a single read through
 * OneTimeCachedOwnedCardId.
 */
using System.Collections;
using UnityEngine;

using Belretec.Common;
using Belretec.Common.AssetBundleYard;
using Belretec.Common.Cache;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using Belretec.Home.Tutorial;
using Belretec.Home.UI;
using Belretec.Home.UI.Background;
using Belretec.Home.UI.HomeEntrance;
using Belretec.Network;
using Elrezo;

namespace Belretec.Home
{
  public class HomeSceneRoot : HomeSingletonMonoBehaviour<HomeSceneRoot>
  {
    public const string UIPrefabDir = "Home";

    /// <summary>
    /// STATIC
    /// </summary>
    private static readonly PlaneUIDecider DefaultUIDecider = PlaneUIDecider.HomeDecider();

    /// <summary>
    /// シーン警告表示用にキャッシュしたカードを１度だけ取り出すアクセサー。
    /// </summary>
    public Option<long> OneTimeCachedOwnedCardId
    {
      // Reading the id consumes it: the first read after it is cached returns it and resets the
      // field, and later reads return None.
      get
      {
        if (oneTimeCachedOwnedCardId.IsEmpty)
        {
          return oneTimeCachedOwnedCardId;
        }
        var ret = oneTimeCachedOwnedCardId;
        this.ResetOneTimeCachedCardId();
        return ret;
      }
    }
    private Option<long> oneTimeCachedOwnedCardId;
    private void ResetOneTimeCachedCardId() { this.oneTimeCachedOwnedCardId = Option<long>.None(); }

    void Awake()
    {
      // Starts from None, so the accessor reports nothing until PrepareOneTimeCachedCard has found
      // a card.
      this.ResetOneTimeCachedCardId();
    }

    void StartHomeBGM()
    {
      var homeBGM = BGMConst.Home;
      // Coming from the title BGM, the new track is switched in by ChangeBGMWithoutOverlap with
      // arguments 1.0 and 0.0. Any other case plays the home BGM directly.
      if (SoundManager.Instance.IsCurrentBGM(BGMConst.Title))
      {
        // タイトルBGMから切り替わる場合はフェードアウトありで切り替え
        SoundManager.Instance.ChangeBGMWithoutOverlap(homeBGM, 1.0f, 0.0f);
      }
      else
      {
        homeBGM.Play();
      }
    }

    IEnumerator Start()
    {

      this.StartHomeBGM();

      Debug.LogWarning("### " + this.GetType().Name + " - Before Update Cache: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));
      // Started before the UI is opened so that the network refresh and the UI setup overlap. The
      // requests are handed to the manager in the order listed.
      var updateCacheCoroutine = base.StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
      new RequestInfoBase[]
      {
        AllEventsCache.Instance.UpdateCacheRequest(),
        UserInfoCache.Instance.UpdateCacheRequest(),
        UserStatusCache.Instance.UpdateCacheRequest(),
        OwnedCardsCache.Instance.UpdateCacheRequest(),
        DecksCache.Instance.UpdateCacheRequest(),
        FlauntCardsCache.Instance.UpdateCacheRequest(),
        OwnedTilesCache.Instance.UpdateCacheRequest(),
        OwnedItemsCache.Instance.UpdateCacheRequest(),
        EncyclopediaCache.Instance.UpdateCacheRequest(),
        BattleEventRecordsCache.Instance.UpdateCacheRequest(),
        GachaStatusesCache.Instance.UpdateCacheRequest(),
      }
      ));

      var argOption = SceneTransitionManager.Instance.GetCurrentSceneArg<HomeSceneArgument>();
      PlaneUIDecider uiDecider = null;
      // With no HomeSceneArgument for this transition, the static default home decider is used.
      if (argOption.IsDefined)
      {
        var arg = argOption.Get();
        uiDecider = arg.UIDecider;
      }
      else
      {
        uiDecider = DefaultUIDecider;
      }

      Debug.LogWarning("### " + this.GetType().Name + " - Before Open UI: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));
      PlaneParentUIRoot.OpenPlaneParentUI(uiDecider, this.gameObject.scene, null);
      Debug.LogWarning("### " + this.GetType().Name + " - After Open UI: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));

      //  チュートリアルの再生
      var tutorialArg = SceneTransitionManager.Instance.GetCurrentSceneArg<HomeSceneTutorialArgument>();
      // The tutorial plays only when the transition carried a HomeSceneTutorialArgument.
      if (tutorialArg.IsDefined)
      {
        //  チュートリアルの準備
        HomeTutorialUI.Instance.InitAndPlayComposition();
      }

      // Yielding on the Coroutine resumes this method only after the whole refresh has finished.
      yield return updateCacheCoroutine;
      Debug.LogWarning("### " + this.GetType().Name + " - After Update Cache: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));

      // Runs after the refresh because the card is looked up in OwnedCardsCache.
      this.PrepareOneTimeCachedCard();
    }

    private void PrepareOneTimeCachedCard()
    {
      Debug.LogWarning("### " + this.GetType().Name + " - Try To Prepare One Time Cached Card : " + (Time.realtimeSinceStartup * 1000).ToString("n3"));

      // Each step of the chain below can yield None: card id, then owned card info, then card
      // data, then detail image path.
      this.oneTimeCachedOwnedCardId = HomeEntranceCardUtility.GetDisplayingOwnedCardId();
      if (this.oneTimeCachedOwnedCardId.IsEmpty)
      {
        return;
      }

      var detailCardPath = this.oneTimeCachedOwnedCardId
        .FlatMap(ownedCardId => OwnedCardsCache.Instance.SafeGetById(ownedCardId))
        .FlatMap(ownedCardInfo => ownedCardInfo.CardData)
        .Map(card => card.CardDetailImagePath);

      if (detailCardPath.IsEmpty)
      {
        // If no image path resolves, the id is cleared so the accessor never hands out a card
        // whose image was not preloaded.
        this.ResetOneTimeCachedCardId();
        return;
      }

      Debug.LogWarning("### " + this.GetType().Name + " - Prepare Detail Card : " + detailCardPath.Get() + " : " + (Time.realtimeSinceStartup * 1000).ToString("n3"));
      CardYard.Instance.Prepare(detailCardPath.Get());
    }
  }
}
