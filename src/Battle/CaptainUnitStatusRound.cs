/*
 * Drives a round captain status widget: it colors its cover, HP gauge and HP base by unit color,
 * picks a weapon icon and turns the base around for the opponent. HP and skill fractions in 0..1
 * are linearly remapped into serialized min/max ranges before being applied, so a gauge can fill
 * only part of its image. HP updates also feed HpDividerManager through a separate divider range,
 * and status effect icons are added inside animation blocks.
 */
using Belretec.Common;
using Belretec.Battle.StatusEffects;
using AnimationBlockLibrary;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Belretec.Battle
{
  using Common.Enum;

  public class CaptainUnitStatusRound : UnitBase
  {
    [SerializeField]
    private Image cover;
    [SerializeField]
    private Image multiplyCover;
    [SerializeField]
    private Image hpGauge;
    [SerializeField]
    private CaptainGUI.GaugeMinMax hpRange;
    [SerializeField]
    private CaptainGUI.GaugeMinMax dividerRange;
    [SerializeField]
    private Image skillGauge;
    [SerializeField]
    private CaptainGUI.GaugeMinMax skillRange;
    [SerializeField]
    private Image weapon;
    [SerializeField]
    private Image hpBase;
    [SerializeField]
    private Transform basePosition;
    [SerializeField]
    CaptainUnitStatusIcons statusIcons;
    [SerializeField]
    HpDividerManager dividerManager;

    // sprites
    [SerializeField]
    private Sprite swordIcon;
    [SerializeField]
    private Sprite spearIcon;
    [SerializeField]
    private Sprite bowIcon;

    /// <summary>
    /// Captured in Start; Init adds 180 degrees to its Y angle for units that are not the player's
    /// own.
    /// </summary>
    private Quaternion baseAngle;

    public float HealthFraction
    {
      set
      {
        hpGauge.fillAmount = NormalizeGaugeValue(value, hpRange);
        dividerManager.SetHPFraction(NormalizeGaugeValue(value, dividerRange));
      }
    }

    public float SkillFraction
    {
      set
      {
        skillGauge.fillAmount = NormalizeGaugeValue(value, skillRange);
      }
    }

    public override Color Color
    {
      get
      {
        return multiplyCover.color;
      }
      set
      {
        // The overlay is activated on every set, so assigning any color makes it visible.
        multiplyCover.gameObject.SetActive(true);
        multiplyCover.color = value;
      }
    }

    void Start()
    {
      baseAngle = basePosition.localRotation;
    }

    override public void SetColorMaterial(UnitColor color)
    {
      // Skips the sprite lookups when the color is unchanged; unitColor starts as None, so the
      // first call with any other color loads all three sprites.
      if (unitColor != color)
      {
        cover.sprite = Factories.Instance.colors.unitStatusCovers.Get(color);
        hpGauge.sprite = Factories.Instance.colors.unitStatusHpGauges.Get(color);
        hpBase.sprite = Factories.Instance.colors.unitStatusHpBases.Get(color);
        unitColor = color;
      }
    }

    public void Init(UnitColor color, WeaponType weaponType, bool isSelf)
    {
      SetColorMaterial(color);

      SetWeaponIcon(weaponType);

      if(!isSelf){
        // Turns the base 180 degrees around Y relative to the rotation captured in Start.
        basePosition.SetLocalEulerAnglesY(baseAngle.eulerAngles.y + 180);
      }
    }

    private void SetWeaponIcon(WeaponType weaponType)
    {
      // Weapon types without a case leave the current weapon sprite in place.
      switch (weaponType)
      {
        case WeaponType.Sword:
          weapon.sprite = swordIcon;
          break;

        case WeaponType.Spear:
          weapon.sprite = spearIcon;
          break;

        case WeaponType.Bow:
          weapon.sprite = bowIcon;
          break;
      }
    }

    /// <summary>
    /// Linear remap from 0..1 into the range: with min 0.2 and max 0.8, value 0.5 gives 0.2 + 0.6 *
    /// 0.5 = 0.5, value 0 gives 0.2 and value 1 gives 0.8; values outside 0..1 are not clamped.
    /// </summary>
    float NormalizeGaugeValue(float value, CaptainGUI.GaugeMinMax range)
    {
      float range2 = (range.max - range.min) * value;
      return range.min + range2;
    }

    public void SetDividers(List<float> fractions)
    {
      List<float> normalized = new List<float>();
      foreach (var f in fractions)
      {
        normalized.Add( NormalizeGaugeValue(f, dividerRange) );
      }
      // Dividers are remapped with the same range as the HP fraction passed to the manager, so
      // both use the same scale; the range itself is passed along too.
      dividerManager.SetDividerFractions(normalized, dividerRange);
    }

    public CaptainUnitStatusIcons StatusIcons { get { return statusIcons; } }

    public AnimationBlock AddStatusIcon(StatusEffectGeneric s)
    {
      // The icon is created only when the returned block runs, not when this method is called;
      // effects that are not visible on the field add nothing.
      return new SingleAnimation(() =>
      {
        if (s.FieldVisible)
        {
          // The icon's callback removes it from the same StatusIcons container it is added to.
          StatusIcon iconPrefab = s.CreateIcon(false, icon => StatusIcons.RemoveStatusIcon(icon));
          StatusIcons.AddStatusIcon(s.SortingOrder, s.IsPermanent, iconPrefab);
        }
      });
    }
  }
}
