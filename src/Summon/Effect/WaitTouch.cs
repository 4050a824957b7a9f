/*
 * A camera-mode canvas whose trigger fires on pointer down, runs the stored callback and then
 * closes the canvas. OnSystemBack returns false for every back event.
 */
using System;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Summon.Effect {
    /// <summary>
    /// 右上のskipボタンを押すまではタッチされるのを待ち続ける
    /// </summary>
    public class WaitTouch : UICanvasBehaviour {
        [SerializeField]
        private SingleTouchEventTrigger eventTrigger;

        private Action onTouched;

        public void SetTouchedEvent(Action onTouched) {
            this.onTouched = onTouched;

            // 画面全体当たり判定
            eventTrigger.PointerDown.AddListener(
                delegate {
                    // Reads the field, so if SetTouchedEvent is called again, every added listener
                    // runs the newest callback.
                    this.onTouched();
                    CloseCanvas();
                }
            );
        }

        public override CanvasStackMode Mode {
            get { return CanvasStackMode.CameraMode; }
        }

        public override bool OnSystemBack() {
            return false;
        }
    }
}
