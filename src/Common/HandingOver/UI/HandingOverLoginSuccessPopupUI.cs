/*
 * Opens the login success popup from the shared prefab directory and sets it up through the base
 * Init with the LoginSuccess entry, which has only an OK button.
 */
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Common.HandingOver.UI
{
    public class HandingOverLoginSuccessPopupUI : HandingOverPopupUI
    {
        public static void Open(Scene scene, Action onOK)
        {
            var popup = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<HandingOverLoginSuccessPopupUI>(PrefabDir);

            popup.Init(onOK);
        }

        private void Init(Action onOK)
        {
            Init(HandingOverMessageType.LoginSuccess, onOK);
        }
    }
}
