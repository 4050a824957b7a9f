/*
 * Drives a button that opens the scenario replay screen for the current map. The button is hidden
 * in quest modes whose stored settings do not enable a story button.
 */
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI.Input;
using Belretec.Quest.ScenarioReplay;
using UnityEngine;
using Elrezo;

namespace Belretec.Quest
{
  public class OpenScenarioReplayUIButton : ButtonEventTrigger {
    
    [SerializeField]
    private ScenarioReplayUICanvas scenarioReplayUIPrefab;
    
    private IStageStateOwner stateOwner;

    public void Init(IStageStateOwner stateOwner)
    {
      this.stateOwner = stateOwner;
      // A mode with no stored data counts as having no story button, so the button is deactivated.
      var hasStoryButton = QuestModeStorage.Instance
        .GetDataById((int)stateOwner.Mode)
        .Map(data => data.storyButton)
        .GetOrElse(false);
      if (!hasStoryButton) {
        gameObject.SetActive(false);
      }
    }
        
    protected override void Start() {
      base.Start();
      // Clearing the listeners first leaves exactly one click listener. The map id is read at
      // click time, not when Start runs.
      this.onClick.RemoveAllListeners();
      this.onClick.AddListener(() => OpenScenarioReplayUI());
    }
        
    private void OpenScenarioReplayUI() {
      ScenarioReplayUICanvas.OpenUsingPrefab(
        this.scenarioReplayUIPrefab,
        this.gameObject.scene,
        new ScenarioReplayUIPlanByMap(
          this.stateOwner.CurrentMapId,
          this.scenarioReplayUIPrefab,
          this.gameObject.scene),
        null);
    }
  }
}
