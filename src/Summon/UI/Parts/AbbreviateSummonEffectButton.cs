/*
 * Each click flips the stored setting for shortening the summon effect. The check image mirrors
 * the stored value at start and after every toggle.
 */
using Belretec.Common.UI.Input;
using Belretec.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Summon.UI.Parts
{
    public class AbbreviateSummonEffectButton : MonoBehaviour
    {
        [SerializeField] Image              checkOnImage;
        [SerializeField] ButtonEventTrigger buttonEventTrigger;

        void Start()
        {
            var isOn = LocalSetting.AbbreviateSummonEffect;
            checkOnImage.enabled = isOn;

            // Clearing first keeps a second OnClick from being attached if listeners were already
            // present.
            buttonEventTrigger.onClick.RemoveAllListeners();
            buttonEventTrigger.onClick.AddListener(OnClick);
        }

        void OnClick()
        {
            LocalSetting.AbbreviateSummonEffect = !LocalSetting.AbbreviateSummonEffect;
            checkOnImage.enabled = LocalSetting.AbbreviateSummonEffect;
        }
    }
}
