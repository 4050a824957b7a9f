/*
 * Fills in the home entrance screen when HomeEntranceStarter runs Build as a coroutine. The card
 * illustration starts loading in the background while the voice mark and the user name and league
 * element are set up. Build then waits on a flag that the load callback raises, and only after
 * that initialises the event banner. Last, the summon button sprite and its decoration are
 * replaced by whichever effect the all-events cache reports as current, loaded one after the
 * other.
 */
using System;
using System.Collections;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI.UserName;
using Belretec.Common.Storage;
using Belretec.Event;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.User;
using AssetFileLoaders;
using Belretec.Common.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Home.UI.HomeEntrance
{
  public class HomeEntranceBuilder : MonoBehaviour
  {
    [SerializeField] private RectTransform titleParentRectTransform;
    [SerializeField] private Image cardImage;
    [SerializeField] private Image voiceMarkImage;
    [SerializeField] private Image summonButtonImage;
    [SerializeField] private Image summonEffectImage;
    [SerializeField] private RectTransform userNameParent;
    [SerializeField] private UserNameAndLeague userNamePrefab;

    [SerializeField] private  EventBanner eventBanner;

    public IEnumerator Build(HomeEntranceStarter root)
    {
      // CardData is rebuilt from the owned-cards cache on every access, so it is read once here
      // and reused.
      var cardOption = root.CardData;
      // Raised only by the load callback, so it stays false until the sprite request answers; the
      // wait loop below polls it.
      var isCardPrepared = false;
      Debug.LogWarning("### " + GetType().Name + " - Start Preparation For Card: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));
      if (cardOption.IsDefined)
      {
        SetCardImage(cardOption.Get(), cardImage, () => { isCardPrepared = true;});
      }
      else
      {
        // No card is shown, so there is nothing to wait for.
        isCardPrepared = true;
      }

      var scenarioIdOption = HomeEntranceCardUtility.GetScenarioId(root.OwnedCardInfo.Map((ownedCard) => ownedCard.cardId), ScenarioType.CardTalk);
      // With no owned card the card id option is empty, so the scenario id is empty too and the
      // mark hides, just as it does for a card without a CardTalk scenario.
      if (scenarioIdOption.IsEmpty)
      {
        voiceMarkImage.enabled = false;
      }

      Debug.LogWarning("### " + GetType().Name + " - Before Set League Parts: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));
      var userInfo = BaseCache<UserInfoCache, UserResponseInfo>.Instance.GetUserInfo();
      // A new name-and-league element is created on every Build. Passing false to SetParent drops
      // the prefab's world position, so the element takes its layout from the parent.
      var userNameAndLeague = Instantiate(userNamePrefab);
      userNameAndLeague.SetPivotLeft();
      userNameAndLeague.transform.SetParent(userNameParent, false);
      userNameAndLeague.Init(userInfo.userName, true, userInfo.rate);
      Debug.LogWarning("### " + GetType().Name + " - After Set League Parts: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));

       
      // Polls once per frame, which lets the setup above run while the sprite downloads. If the
      // callback never fires, Build never finishes and the starter never reports prepared.
      while (isCardPrepared is false)
      {
        yield return null;
      }
      Debug.LogWarning("### " + GetType().Name + " - Complete Preparation For Card: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));
      
      Debug.LogWarning("### " + GetType().Name + " - Before Init Event Banner: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));
      eventBanner.Init();
      Debug.LogWarning("### " + GetType().Name + " - After Init Event Banner: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));

      // The summon button setup runs to completion before Build returns.
      yield return SetupSummonEntranceButton();
    }

    private void SetCardImage(CardData cardData, Image cardImage, Action callback)
    {
      // A null card still signals completion, so Build's wait loop can end.
      if (cardData == null)
      {
        callback.Invoke();
        return;
      }
      Debug.LogWarning("### " + GetType().Name + " - Prepare : " + cardData.CardDetailImagePath + " : " +(Time.realtimeSinceStartup * 1000).ToString("n3"));
      StartCoroutine(AssetDownloadManager.Instance.LoadAsync<Sprite>(cardData.CardDetailImagePath, (option) =>
      {
        // The callback runs before the empty check, so a failed load still releases Build's wait;
        // the card image then keeps whatever sprite it already had.
        callback.Invoke();
        if (option.IsEmpty) return;
        cardImage.sprite = option.Get();
      }));
    }

    private void SetLeagueParts(UserInfo userInfo, RectTransform iconParent, Text text)
    {
      Debug.LogWarning("### " + GetType().Name + " - Start Preparation For Leaque Parts: " +(Time.realtimeSinceStartup * 1000).ToString("n3"));
      LeagueIconBuilder leagueIcon = UserUIInstantiater.LeagueIcon(parent: iconParent);
      Debug.LogWarning("### " + GetType().Name + " - After Instantiate Leaque Parts: " +(Time.realtimeSinceStartup * 1000).ToString("n3"));
      leagueIcon.Build(userInfo);
      Debug.LogWarning("### " + GetType().Name + " - Complete Preparation For Leaque Parts: " +(Time.realtimeSinceStartup * 1000).ToString("n3"));
      
      Belretec.Common.UI.UIUtility.SetOmittedText(text, userInfo.userName);
      Debug.LogWarning("### " + GetType().Name + " - After Set User Name: " +(Time.realtimeSinceStartup * 1000).ToString("n3"));
    }

    private IEnumerator SetupSummonEntranceButton()
    {
      // Both effects use one timestamp, so they are chosen for the same moment.
      var now = DateTime.Now;
      // Hidden first, so the decoration stays off unless an effect sprite loads. The button image
      // is not hidden and keeps its existing sprite in that case.
      summonEffectImage.enabled = false;
      yield return SetEffectSprite(now, EffectType.SummonEntranceButton, summonButtonImage);
      yield return SetEffectSprite(now, EffectType.SummonEntranceButtonDecoration, summonEffectImage);
    }

    private IEnumerator SetEffectSprite(DateTime now, EffectType effectType, Image targetImage)
    {
      var allEventsOption = BaseCache<AllEventsCache, AllEventsResponseInfo>.Instance.SafeGet();
      if (allEventsOption.IsEmpty)
      {
        Debug.Log("AllEventsOption is empty");
        yield break;
      }

      // Null means no effect of this type is active at now, and the target image is left as it is.
      var currentEffect = allEventsOption.Get().eventInfo.CurrentEffect(now, effectType);
      if (currentEffect == null)
      {
        Debug.Log("Available Effects empty");
        yield break;
      }

      yield return AssetDownloadManager.Instance.LoadAsync<Sprite>(currentEffect.AssetBundlePath, spriteOption =>
      {
        if (spriteOption.IsDefined is false) return;
        
        // The image is enabled and resized to the sprite's native size only when the load
        // succeeds.
        targetImage.enabled = true;
        targetImage.sprite = spriteOption.Get();
        targetImage.SetNativeSize();
      });
    }
  }
}
