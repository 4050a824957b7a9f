/*
 * Copies the SpriteRenderer's color into the "_Color" property of a MaterialPropertyBlock every
 * frame, in edit mode as well, so the shader's diffuse color follows the renderer color.
 */
using UnityEngine;

namespace Belretec.Common.SpriteTools
{
    /// <summary>
    /// ChangeSpriteDiffuseColorシェーダーの値を変更するスクリプトです
    /// SpriteRendererのColorを編集するとディフューズカラー編集可能になります
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    [ExecuteInEditMode]
    public class ChangeSpriteDiffuseColor : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer spriteRenderer = null;
        MaterialPropertyBlock property;

        void Start()
        {
            Init();
            UpdateColor();
        }

        void Update()
        {
            UpdateColor();
        }

        void Init()
        {
            if (spriteRenderer == null)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }

            // Created once and reused every frame.
            property = new MaterialPropertyBlock();
        }

        void UpdateColor()
        {
            // The current block is read first so that other properties already set on the renderer
            // are kept.
            spriteRenderer.GetPropertyBlock(property);
            property.SetColor("_Color", spriteRenderer.color);
            spriteRenderer.SetPropertyBlock(property);
        }
    }
}
