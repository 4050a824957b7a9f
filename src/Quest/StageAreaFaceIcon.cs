/*
 * Wraps a single Image so that callers can change the sprite it shows through SetIcon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Quest {
    [RequireComponent(typeof(RectTransform))]
    public class StageAreaFaceIcon : MonoBehaviour {

        [SerializeField]
        private Image icon;
        
        public void SetIcon(Sprite sprite)
        {
            this.icon.sprite = sprite;
        }
    }
}
