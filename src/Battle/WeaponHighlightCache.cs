/*
 * Holds one pre-made normal area highlight and one miss area highlight per weapon type, and lends
 * them out. Prepare instantiates them once, silenced. UseAreaHighlight hands one out, unsilences
 * it and empties its slot. FinishUsingAreaHighlight silences it and puts it back. A null slot
 * means the highlight is on loan, so each type's highlight can be held by only one user at a time;
 * misuse is logged as an error, not thrown.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle
{
    public class WeaponHighlightCache : MonoBehaviour
    {
        [SerializeField] List<AreaHighlightPrefabs> areaHighlightPrefabs;

        private bool isPrepared = false;
        private Dictionary<WeaponType, AreaHighlight> normalHighlights = new Dictionary<WeaponType, AreaHighlight>();
        private Dictionary<WeaponType, AreaHighlight> missHighlights = new Dictionary<WeaponType, AreaHighlight>();

        public void Prepare(Transform container)
        {
            // Later calls return at once, so the highlights are created only on the first call.
            if (isPrepared) {
                return;
            }

            isPrepared = true;

            foreach (var areaHighlightPrefab in this.areaHighlightPrefabs) {
                var type = areaHighlightPrefab.type;
                // If two entries share a type, the later one takes the slot.
                var normal = normalHighlights[type] = Instantiate(areaHighlightPrefab.normalPrefab);
                var miss = missHighlights[type] = Instantiate(areaHighlightPrefab.missPrefab);

                normal.SetSilent(true);
                miss.SetSilent(true);
            }
        }

        public AreaHighlight UseAreaHighlight(Weapon weapon)
        {
            return UseAreaHighlight(normalHighlights, weapon);
        }

        public AreaHighlight UseAreaHighlightForMiss(Weapon weapon)
        {
            return UseAreaHighlight(missHighlights, weapon);
        }

        public void FinishUsingAreaHighlight(Weapon weapon, AreaHighlight highlight)
        {
            FinishUsingAreaHighlight(normalHighlights, weapon, highlight);
        }

        public void FinishUsingAreaHighlightForMiss(Weapon weapon, AreaHighlight highlight)
        {
            FinishUsingAreaHighlight(missHighlights, weapon, highlight);
        }

        private AreaHighlight UseAreaHighlight(Dictionary<WeaponType, AreaHighlight> dict, Weapon weapon)
        {
            var type = weapon.GetWeaponType();
            AreaHighlight ret;

            if (dict.TryGetValue(type, out ret)) {
                // A null slot means the highlight is already lent out, so null is returned and an
                // error is logged.
                if (ret == null) {
                    Debug.LogErrorFormat("AreaHighlight for {0} is already used.", type);
                }
                else {
                    ret.SetSilent(false);
                    dict[type] = null;
                }

                return ret;
            }
            else {
                Debug.LogErrorFormat("AreaHighlight for {0} is not prepared.", type);
                return null;
            }
        }

        private void FinishUsingAreaHighlight(Dictionary<WeaponType, AreaHighlight> dict, Weapon weapon, AreaHighlight highlight)
        {
            var type = weapon.GetWeaponType();

            highlight.SetSilent(true);

            if (dict.ContainsKey(type)) {
                // A filled slot means nothing was lent, so the returned highlight is not stored,
                // although it has still been silenced.
                if (dict[type] != null) {
                    Debug.LogErrorFormat("AreaHighlight for {0} is not used.", type);
                }
                else {
                    dict[type] = highlight;
                }
            }
            else {
                Debug.LogErrorFormat("AreaHighlight for {0} is not prepared.", type);
            }
        }

        [Serializable]
        public class AreaHighlightPrefabs
        {
            public WeaponType type;
            public AreaHighlight normalPrefab;
            public AreaHighlight missPrefab;
        }
    }
}
