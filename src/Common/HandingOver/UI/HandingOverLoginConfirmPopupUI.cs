/*
 * Opens the login confirmation popup from the shared prefab directory on the scene's canvas stack
 * and sets it up through the base Init with the LoginConfirm entry, which shows a cancel button,
 * and the serialized sprite on the OK button.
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
    public class HandingOverLoginConfirmPopupUI : HandingOverPopupUI
    {
        [SerializeField] private Sprite okButtonSprite = null;

        public static void Open(Scene scene, Action onOK, Action onCancel)
        {
            var popup = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<HandingOverLoginConfirmPopupUI>(PrefabDir);

            popup.Init(onOK, onCancel);
        }

        private void Init(Action onOK, Action onCancel)
        {
            var sprite = okButtonSprite;

            Init(HandingOverMessageType.LoginConfirm, onOK, onCancel, sprite, null);
        }
    }
}
