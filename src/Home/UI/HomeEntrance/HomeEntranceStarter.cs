/*
 * Prepares the home entrance. It clears the scene and UI navigation stacks, refreshes the
 * owned-card, flaunt-card and user-info caches in sequence, picks the card to display and runs the
 * builder. IsPrepared turns true only after all of that, and HomeEntranceRoot waits on it.
 * OwnedCardInfo and CardData are looked up from the owned-cards cache on every read, so they
 * follow OwnedCardId and the cache's current contents.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Home.UI.HomeEntrance
{
  public class HomeEntranceStarter : MonoBehaviour, IPlaneUIStarter
  {
    public bool IsPrepared => isPrepared;
    public Option<long> OwnedCardId { get; private set; }
    public Option<OwnedCardInfo> OwnedCardInfo => OwnedCardId.FlatMap(ownedCardId => BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.SafeGetById(ownedCardId));

    public Option<CardData> CardData => OwnedCardInfo.FlatMap(ownedCardInfo => ownedCardInfo.CardData);

    private bool isPrepared = false;

    [SerializeField] private HomeEntranceBuilder builder;

    IEnumerator Start()
    {
      Debug.LogWarning("### " + GetType().Name + " - Start: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));
      OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.ClearStack();
      // This scene may have no plane UI root, so its stack is cleared only when one is found.
      if (SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(this.gameObject.scene) != null)
        SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(this.gameObject.scene).ClearUIStack();

      Debug.LogWarning("### " + GetType().Name + " - Before Update Cache: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));
      // The caches must be fresh before SetOwnedCardId, which draws from the owned and flaunt
      // caches, and before Build reads the user info.
      yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR
      (
        BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.UpdateCacheRequest(),  
        BaseCache<FlauntCardsCache, FlauntOwnedCardResponseInfo>.Instance.UpdateCacheRequest(),
        BaseCache<UserInfoCache, UserResponseInfo>.Instance.UpdateCacheRequest()
      ));
      Debug.LogWarning("### " + GetType().Name + " - After Update Cache: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));

      SetOwnedCardId();
      Debug.LogWarning("### " + GetType().Name + " - After Get Displaying Owned Card Id: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));

      yield return StartCoroutine(builder.Build(this));
      Debug.LogWarning("### " + GetType().Name + " - After Build Home Entrance: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));



      isPrepared = true;
    }

    private void SetOwnedCardId()
    {
      // An id cached by the home scene root takes priority. Otherwise a new card is drawn, and the
      // result can still be empty when the player owns no cards.
      if (OneSceneSingletonMonoBehaviour<HomeSceneRoot>.Instance != null)
      {
        OwnedCardId = OneSceneSingletonMonoBehaviour<HomeSceneRoot>.Instance.OneTimeCachedOwnedCardId;
      }

      if (OwnedCardId.IsEmpty)
      {
        OwnedCardId = HomeEntranceCardUtility.GetDisplayingOwnedCardId();
      }
    }

    void OnDestroy()
    {
    }
  }
}
