/*
 * Drives the home entrance once it is on screen and sends its buttons to other screens. Start
 * marks the mission status cache dirty, waits until the starter has built the screen and the plane
 * UI switch reports it open, and then hands the starter to the card talk. If the UI argument asks
 * for news, the news popup opens and the greeting plays after it closes; otherwise the card's
 * ordinary talk plays. A talk never starts before the tutorial is completed or while another talk
 * is running.
 */
using System;
using System.Collections;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage.Local;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Network.API.Models.Responses;
using Belretec.Operation.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Home.UI.HomeEntrance
{

  public class HomeEntranceRoot: MonoBehaviour, IBackButtonOwner, IHomeButtonOwner
  {
    [SerializeField] private HomeEntranceStarter starter;
    [SerializeField] private HomeEntranceCardTalk cardTalk;
    [SerializeField] private PlaneUISwitch uiSwitch;

    IEnumerator Start()
    {
      BaseCache<MissionStatusCache, StatusesResponseInfo>.Instance.IsDirty = true;
      while(starter.IsPrepared is false)
      {
        yield return null;
      }
      
      // Both waits are needed. The starter's build must finish before the card talk reads the
      // card, and the talk should begin only once the UI is open.
      while (uiSwitch.IsOpenedState() is false)
      {
        yield return null;
      }

      // Must come before any PlayCardTalk, because StartTalk reads the displayed card from the
      // starter.
      cardTalk.Init(starter);
      var uiArgumentOption = SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(this.gameObject.scene).GetUIArgument<HomeEntranceUIArgument>();

      if (uiArgumentOption.IsDefined && uiArgumentOption.Get().showNews)
      {
        var isPopupClosed = false;
        NewsPopup.OpenDialog(gameObject.scene, () =>
        {
          isPopupClosed = true;
          PlayGreeting();
        });

        // Start finishes only after the popup closes; the greeting is started from the close
        // callback.
        while (isPopupClosed is false)
        {
          yield return null;
        }
      }
      else
      {
        ClickCard();
      }
    }

    private void PlayGreeting()
    {
      var scenarioType = GetScenarioType(TimeUtility.GetNow());
      PlayCardTalk(scenarioType);
    }

    /// <summary>
    /// Hours 0 to 4 give GreetingStart, hours 5 and 6 give GoodMorning, and hours 7 to 23 give
    /// GreetingStart again. For example, 06:30 has Hour 6 and gets GoodMorning, while 07:00 gets
    /// GreetingStart.
    /// </summary>
    private ScenarioType GetScenarioType(DateTime dateTime)
    {
      if (dateTime.Hour <= 4)
      {
        return ScenarioType.GreetingStart;
      }
      else if (dateTime.Hour <= 6)
      {
        return ScenarioType.GoodMorning;
      }
      return ScenarioType.GreetingStart;
    }

    public void ClickCard()
    {
      PlayCardTalk(ScenarioType.CardTalk);
    }

    protected void PlayCardTalk(ScenarioType scenarioType)
    {
      var tutorialStatus = BaseLocalStorage<TutorialStatusStorage, TutorialStatusData>.Instance.GetTutorialStatusData();
      // No talk plays until the tutorial is marked completed, whether it is the greeting or a tap
      // on the card.
      if (tutorialStatus.isCompleted is false) return;

      // Checked here as well so that a repeated tap does not start a coroutine that would only
      // exit at once.
      if(cardTalk.IsTalking is false)
      StartCoroutine(cardTalk.StartTalk(scenarioType));
    }

    public void ClickBackButton()
    {
    }

    public void ClickHomeButton()
    {
    }

    public void ClickMyPageBar()
    {
      PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.MyPage, this.gameObject.scene, null);
    }

    public void ClickBattleButton()
    {
      PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.BattleEntrance, this.gameObject.scene, null);
    }

    /// <summary>
    /// The island is a separate scene pushed behind a loading screen, while the other buttons
    /// switch plane UIs within this scene.
    /// </summary>
    public void ClickIslandButton()
    {
      OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(
        ScenePath.Island, Belretec.Common.UI.SceneTransition.NowLoadingFadeScreen.OpenNowLoadingScreen(true)); 
    }

    public void ClickCardButton()
    {
      PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.CardEntrance, this.gameObject.scene, null);
    }

    public void ClickSummonButton()
    {
      PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.Summon, this.gameObject.scene, null);
    }

    public void ClikcMissionButton()
    {
      PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.Mission, this.gameObject.scene, null);
    }

    public void ClickPresentBoxButton()
    {
      PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.PresentBox, this.gameObject.scene, null);
    }

    public void ClickItemButton()
    {
      PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.UseItemSelect, this.gameObject.scene, null);
    }

    public void ClickShopButton()
    {
      PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.ShopShowcase, this.gameObject.scene, null);
    }

    public void ClickConfigButton()
    {
      PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.EtcetraMenu, this.gameObject.scene, null);
    }
  }
}
