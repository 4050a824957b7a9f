/*
 * Opens the settings popup in this object's scene and passes OnClose, which does nothing, as its
 * close callback.
 */
using Belretec.Settings.UI;
using UnityEngine;

namespace Belretec.Island.Etc.Parts
{
    public class OpenSettingButton : MonoBehaviour
    {
        public void Open()
        {
            SettingPopupUI.Open(gameObject.scene, OnClose);
        }

        void OnClose()
        {
        }
    }
}
