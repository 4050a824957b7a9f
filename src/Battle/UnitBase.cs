/*
 * Base for battle units that exposes a tint color and a color-material setter, and records the
 * last applied unit color, starting at None.
 */
using UnityEngine;
using Belretec.Common.Enum;

namespace Belretec.Battle
{
  public abstract class UnitBase : MonoBehaviour
  {
    protected UnitColor unitColor = UnitColor.None;
    public Transform center;
    public Transform bodySpot;

    public abstract Color Color { get; set; }
    public abstract void SetColorMaterial(UnitColor color);
  }
}
