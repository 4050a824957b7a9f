/*
 * Keeps the chosen frame rate and the registered FrameRateButtons in sync. Buttons can register
 * before or after Start. RegisterButton creates the list on first use and paints the new button at
 * once, while Start loads the stored setting and repaints any buttons already registered.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Home;
using UnityEngine;

namespace Belretec.Settings.UI.Parts
{
    public class FrameRateButtonManager : HomeSingletonMonoBehaviour<FrameRateButtonManager>, IAutoCreate
    {
        private FrameRate current;
        private List<FrameRateButton> buttons;


        public void Start()
        {
            current = LocalSetting.FrameRate;
            buttons?.ForEach(btn =>
            {
                btn.OnSettingChanged(current);
            });
        }
        
        public void SelectFrameRate(FrameRate frameRate)
        {
            Debug.Log("SelectCategory");
            current = frameRate;
            LocalSetting.FrameRate = frameRate;

            // The setting is saved first and the current scene's settings are then reapplied. The
            // log that follows shows the resulting Application.targetFrameRate.
            OneSceneSingletonMonoBehaviour<Common.SceneTransitionManager>.Instance.ApplyCurrentSceneSettings();

            Debug.Log("FrameRate: " + Application.targetFrameRate);
            buttons.ForEach(btn =>
            {
                btn.OnSettingChanged(current);
            });
        }

        public void RegisterButton(FrameRateButton button)
        {
            if (buttons is null) buttons = new List<FrameRateButton>();
            buttons.Add(button);
            // A button registered before Start is painted with the enum's default value until
            // Start repaints it with the stored setting.
            button.OnSettingChanged(current);
        }
    }
}
