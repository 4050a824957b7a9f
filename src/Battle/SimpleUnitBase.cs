/*
 * A sprite-based unit base that swaps its sprite by unit color, picks its material by side, and
 * tints the sprite through the renderer color.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.SpriteTools;
using UnityEngine;

namespace Belretec.Battle
{
  public class SimpleUnitBase : UnitBase
  {
    [SerializeField]
    protected SpriteRenderer spriteRenderer;
    [SerializeField]
    protected ChangeSpriteDiffuseColor colorChanger;
    [SerializeField]
    protected Material selfMaterial;
    [SerializeField]
    protected Material enemyMaterial;

    public override Color Color
    {
      get
      {
        return spriteRenderer.color;
      }
      set
      {
        // Setting a tint also switches on the diffuse color changer, which nothing here turns off
        // again.
        colorChanger.enabled = true;
        spriteRenderer.color = value;
      }
    }

    public override void SetColorMaterial(UnitColor color)
    {
      if (unitColor != color)
      {
        spriteRenderer.sprite = Factories.Instance.colors.simpleBaseSprite.Get(color);
        unitColor = color;
      }
    }

    public void SetIsSelf(bool isSelf)
    {
      // sharedMaterial assigns the material asset itself, so Unity makes no per-renderer material
      // copy.
      spriteRenderer.sharedMaterial = isSelf ? selfMaterial : enemyMaterial;
    }
  }
}
