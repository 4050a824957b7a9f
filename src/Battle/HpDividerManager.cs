/*
 * Places divider markers around a radial HP gauge and shows only the ones that lie below the
 * current HP fill. SetDividerFractions grows a pool of prefab copies under dividerSpot and turns
 * each used copy to its fraction. Pooled copies beyond the new list are marked unused instead of
 * being destroyed. SetHPFraction records the current fill. Both methods end in UpdateDividers,
 * which switches each divider on or off from the shared fraction, range and margin state.
 */
using System.Collections.Generic;
using UnityEngine;
using Belretec.Common;

namespace Belretec.Battle {
  [System.Serializable]
  public class HpDividerManager : MonoBehaviour {
    [SerializeField]
    GameObject dividerPrefab;

    [SerializeField]
    Transform dividerSpot; // あやしい

    [SerializeField]
    Transform dividerRotationSpot; // あやしい

    [SerializeField]
    float currentHPFraction;

    [SerializeField]
    CaptainGUI.GaugeMinMax dividerRange;

    [SerializeField]
    [Range(0f, 1f)]
    float dividerHideMarginFraction = 0.03f;

    [SerializeField]
    List<DividerInfo> dividers = new List<DividerInfo>();

    /// <summary>
    /// The margin scales with the gauge's span: with the default 0.03 and a range of 0 to 1 it is
    /// 0.03, and with min 0.2 and max 0.7 it is 0.015.
    /// </summary>
    float DividerHideMargin {
      get {
        return dividerHideMarginFraction * (dividerRange.max - dividerRange.min);
      }
    }

    // 外部からのみ呼ばれる
    public void SetDividerFractions(List<float> fractions, CaptainGUI.GaugeMinMax dividerRange) {
      this.dividerRange = dividerRange;
      // Divider の個数を揃える
      while (fractions.Count > dividers.Count) {
        var newDivider = Instantiate(dividerPrefab);
        newDivider.transform.SetParent(dividerSpot, false);
        newDivider.transform.position = dividerSpot.position;
        dividers.Add(new DividerInfo(divider: newDivider));
      }

      // 現在の divider
      for (int i = 0; i < fractions.Count; ++i) {
        var f = fractions[i];
        var divider = dividers[i];
        divider.fraction = f;
        divider.used = true;

        // Each divider is turned about Z by its fraction of a full turn, clockwise as the radial
        // fill runs, relative to the spot's own rotation.
        divider.divider.transform.rotation = dividerSpot.rotation * Quaternion.Euler(0f, 0f, -360f * f);
        // With a rotation spot set, the prefab's first child is also aimed at that spot, so the
        // prefab must have at least one child.
        if (dividerRotationSpot != null) {
          var bladeTransform = divider.divider.transform.GetChild(0);
          bladeTransform.LookAt(dividerRotationSpot.position - bladeTransform.position, (bladeTransform.rotation * (-Vector3.forward)), Vector3.up, -Vector3.forward);
        }
      }
      // Leftover pooled dividers are flagged unused so that UpdateDividers hides them.
      for (int i = fractions.Count; i < dividers.Count; ++i) {
        dividers[i].used = false;
      }

      UpdateDividers();
    }

    public void SetHPFraction(float fraction) {
      currentHPFraction = fraction;
      UpdateDividers();
    }

    void UpdateDividers() {
      foreach (var d in dividers) {
        var divider = d.divider;
        var fraction = d.fraction;
        // Trace with margin 0.03, HP 0.5 and min 0: a divider at 0.4 shows because 0.43 <= 0.5,
        // one at 0.48 hides because 0.51 > 0.5, and one at 0.02 hides because it is below min plus
        // margin.
        var active = d.used && (fraction + DividerHideMargin <= currentHPFraction && fraction >= dividerRange.min + DividerHideMargin);
        divider.SetActive(active);
      }
    }

    [System.Serializable]
    class DividerInfo {
      public GameObject divider;
      public float fraction;
      public bool used;
      public DividerInfo(GameObject divider, float fraction = 0f, bool used = true) {
        this.divider = divider;
        this.fraction = fraction;
        this.used = used;
      }
    }

    /// <summary>
    /// Reapplies visibility whenever values are edited in the inspector.
    /// </summary>
    private void OnValidate() {
      UpdateDividers();
    }
  }
}
