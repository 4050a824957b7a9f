/*
 * Pushes the serialized color onto every Image under this object, reapplying it on any frame where
 * the color differs from the last one applied.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Tutorial.FirstCharacter
{
    public class ChildrenColorChanger : MonoBehaviour
    {
        [SerializeField] private Color color;

        private Image[] images;
        private Color previouseColor;

        private void Start()
        {
            // Collected once at Start, so Images added later are not recolored.
            this.images = this.GetComponentsInChildren<Image>();
        }

        private void Update()
        {
            if (this.previouseColor != this.color)
            {
                this.previouseColor = this.color;
                foreach (var image in this.images)
                {
                    image.color = this.color;
                }
            }
        }
    }
}
