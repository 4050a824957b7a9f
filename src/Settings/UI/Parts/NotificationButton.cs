/*
 * Toggles one notification setting, chosen in the inspector by NotificationSettingType, and shows
 * its state by enabling or disabling the on image. OnClick flips the matching LocalSetting flag,
 * which saves it at once. It then rereads the setting to refresh the image, the same refresh that
 * Start runs.
 */
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belretec.Settings.UI.Parts
{
    public class NotificationButton : MonoBehaviour
    {
        [SerializeField]
        private NotificationSettingType type;
        [SerializeField]
        private Image onImage;
        [SerializeField]
        private ButtonEventTrigger buttonEventTrigger;
        
        public void Start()
        {
            OnSettingChanged();
        }
        

        public void OnClick()
        {
            // A type with no case in the switch leaves every setting unchanged, and the image
            // stays as it was.
            switch (type)
            {
                case NotificationSettingType.Administrator:
                    LocalSetting.NotifyOperationMessage = !LocalSetting.NotifyOperationMessage;
                    break;

                case NotificationSettingType.RationFull:
                    LocalSetting.NotifyRationFull = !LocalSetting.NotifyRationFull;
                    break;

                case NotificationSettingType.AllTileFull:
                    LocalSetting.NotifyAllTileFull = !LocalSetting.NotifyAllTileFull;
                    break;
            }
            
            OnSettingChanged();
        }

        /// <summary>
        /// The saved value is read back rather than tracked here, so the image follows the stored
        /// row.
        /// </summary>
        private void OnSettingChanged()
        {
            switch (type)
            {
                case NotificationSettingType.Administrator:
                    onImage.enabled = LocalSetting.NotifyOperationMessage;
                    break;

                case NotificationSettingType.RationFull:
                    onImage.enabled = LocalSetting.NotifyRationFull;
                    break;

                case NotificationSettingType.AllTileFull:
                    onImage.enabled = LocalSetting.NotifyAllTileFull;
                    break;
            }
        }


    }
}
