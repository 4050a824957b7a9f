/*
 * Plays a card's talk scenario on the home screen and keeps a talk from starting twice. Init must
 * receive the starter before StartTalk runs, because StartTalk reads the displayed owned card from
 * it. A talk finds the scenario for the card and type, loads it into the CardTalkManager, opens
 * the animator panel and plays, and taps advance the lines. The graphic cast is enabled only while
 * a talk runs. The finish callback clears the talking flag, disables the cast and closes the
 * panel.
 */
using System;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Common.Talk;
using Belretec.Common.UI.Input.Single;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;

namespace Belretec.Home.UI.HomeEntrance
{
  public class HomeEntranceCardTalk : MonoBehaviour
  {
    private const string OpenFlagFieldName = "IsOpen";
    private const long CardIdWhenError = 41;
    private const ScenarioType TalkScenarioType = ScenarioType.CardTalk;
    [SerializeField] private Animator animator;
    [SerializeField] private CardTalkManager cardTalkManager;
    [SerializeField] private SingleTouchEventTrigger touchEventTrigger;
    [SerializeField] private GraphicCast graphicCast;

    /// <summary>
    /// Set at the start of StartTalk and cleared on an early exit or in onFinishAll. Callers read
    /// IsTalking before they start a coroutine.
    /// </summary>
    private bool isTalking = false;
    private HomeEntranceStarter root;
    
    public bool IsTalking => isTalking;
    public void Init(HomeEntranceStarter root)
    {
      this.root = root;
    }

    void Start()
    {
      // The cast stays off until a talk starts; if StartTalk already ran before Start, the cast is
      // left on.
      if(isTalking is false) 
        graphicCast.enabled = false;
      touchEventTrigger.PointerClick.AddListener(OnPointerClick);
    }

    void OnDestroy()
    {
      // The trigger may already be destroyed when this object is torn down, so the listener is
      // removed only while the trigger still exists.
      if (touchEventTrigger != null)
      {
        touchEventTrigger.PointerClick.RemoveListener(OnPointerClick);
      }
    }

    void OnPointerClick(PointerEventData eventData)
    {
      this.cardTalkManager.Next();
    }

    public IEnumerator StartTalk(ScenarioType scenarioType)
    {
      // A second call while a talk is running does nothing.
      if(isTalking) yield break;
      
      isTalking = true;
      graphicCast.enabled = true;

      var cardIdOption = root.OwnedCardInfo.Map(ownedCard => ownedCard.cardId);
      var scenarioIdOption = HomeEntranceCardUtility.GetScenarioId(cardIdOption, scenarioType);

      // There is no scenario for this card and type, so the flag and the cast are reset and a
      // later call can try again.
      if (scenarioIdOption.IsEmpty)
      {
        isTalking = false;
        graphicCast.enabled = false;
        yield break;
      }

      var parameter = new CardTalkParameter
      {
        doPlayAuto = true,
        okSEOnNext = false,
        onFinishAll = () =>
        {
          isTalking = false;
          graphicCast.enabled = false;
          animator.SetBool(OpenFlagFieldName, false);
        },
        portraitSize = 150f,
        portraitSizeMini = 120f
      };

      Debug.Log("Home Talk : scenario id = " + scenarioIdOption.Value);
      var heroIdOption = cardIdOption.FlatMap(cardId => BaseStorage<CardStorage, CardData>.Instance.GetDataById(cardId)).Map(card => card.heroId);
      // Rewrites each scenario line whose card belongs to the same hero as the displayed card,
      // giving the copy the displayed card id. For example, with displayed card 12 and a line for
      // card 7, both of hero 3, the copy gets cardId 12. Other lines pass through unchanged, and
      // so does every line when the hero is unknown.
      Converter<ScenarioWordsData, ScenarioWordsData> repacker = (ScenarioWordsData data) => 
      {
        if(heroIdOption.IsEmpty) return data;
        var heroId = BaseStorage<CardStorage, CardData>.Instance.GetDataById(data.cardId).Map(card => card.heroId);
        if(heroId.IsEmpty) return data;
        if(heroIdOption.Get() != heroId.Get()) return data;
        var newWordsData = data.Copy();
        newWordsData.cardId = cardIdOption.Get();
        return newWordsData;
      }; 
      yield return cardTalkManager.InitAsync(scenarioIdOption.Get(), parameter, repacker);
      // The panel opens only after the scenario has finished loading.
      animator.SetBool(OpenFlagFieldName, true);
      cardTalkManager.Play();
    }
  }
}
