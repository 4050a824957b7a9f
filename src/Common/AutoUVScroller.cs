/*
 * Scrolls one material's texture offset every frame at a fixed speed, starting from the offset
 * that material had at Start.
 */
using UnityEngine;

namespace Belretec.Common
{
    public class AutoUVScroller : MonoBehaviour
    {
        [SerializeField] private Renderer targetRenderer;
        [SerializeField] private int targetMaterialNumber;
        [SerializeField] private Vector2 scrollSpeed = new Vector2(0.1f, 0.1f);
        [SerializeField] private string targetTextureName = "_MainTex";

        private Vector2 startOffset = Vector2.zero;

        private void Start()
        {
            if(targetRenderer == null) {
                targetRenderer = GetComponent<Renderer>();
            }
            startOffset = targetRenderer.materials[targetMaterialNumber].GetTextureOffset(targetTextureName);
        }

        private void Update() {
            var newOffset =  Vector2.zero;
            // Each axis is start + speed × Time.time, wrapped into [0, 1); start 0.2, speed 0.1
            // and Time.time 9 give 1.1, which is stored as 0.1.
            newOffset.x = Mathf.Repeat(startOffset.x + scrollSpeed.x * Time.time, 1);
            newOffset.y = Mathf.Repeat(startOffset.y + scrollSpeed.y * Time.time, 1);
            targetRenderer.materials[targetMaterialNumber].SetTextureOffset(targetTextureName, newOffset);
        }
    }
}
