/*
 * Opens a full-screen canvas from a prefab on the given scene's CanvasStack, attaches this
 * component to it, and sends its touch trigger's clicks to a callback. Close asks the same scene's
 * stack to close it.
 */
using System;
using Belretec.Common;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Summon.Effect {
    public class ColliderScreenUI : UICanvasBehaviour {
        private const string PrefabPath = "Prefabs/Summon/Canvas/ColliderScreen";

        [SerializeField]
        private SingleTouchEventTrigger eventTrigger;

        private Action onClick;

        public static ColliderScreenUI Open(Scene scene, Action onClick) {
            // GetOrAddComponent reuses a ColliderScreenUI already on the opened canvas or adds
            // one.
            UICanvasBehaviour canvas = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByFullPath<UICanvasBehaviour>(PrefabPath);
            var ui = canvas.GetOrAddComponent<ColliderScreenUI>();
            ui.Init(onClick);
            return ui;
        }

        public void Init(Action onClick) {
            // The listener captures the onClick parameter. Each call adds another listener, so
            // calling Init again after Open makes one click run both callbacks.
            eventTrigger.PointerClick.AddListener(delegate { onClick.SafeCall(); });
        }

        public void Close() {
            SingletonMonoBehaviour<CanvasStack>.GetInstance(gameObject.scene).CloseCanvas(this);
        }
    }
}
