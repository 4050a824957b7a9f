/*
 * Maps a UnitColor to one of five inspector colors, using the enum's integer value as the index
 * into the order red, blue, green, yellow, cyan. The array is built in Awake, so lookups need
 * Awake to have run.
 */
using Belretec.Common.Enum;
using Elrezo;
using UnityEngine;

namespace Belretec.Battle {
    public class CaptainGUIColors : MonoBehaviour {
        [UnityEngine.SerializeField]
        private Color red;
        [UnityEngine.SerializeField]
        private Color blue;
        [UnityEngine.SerializeField]
        private Color green;
        [UnityEngine.SerializeField]
        private Color yellow;
        [UnityEngine.SerializeField]
        private Color cyan;

        private Color[] colors;

        void Awake() {
            colors = new Color[] { red, blue, green, yellow, cyan };
        }

        public Color GetColor(UnitColor color) {
            // An index past the end falls back to red at index 0.
            if (colors.Length <= (int)color) {
                return colors[0];
            }

            return colors[(int)color];
        }

        public Option<Color> GetColorOpt(UnitColor color) {
            // Unlike GetColor, an index past the end gives None instead of a fallback color.
            if (colors.Length > (int)color) {
                return Option<Color>.Some(colors[(int)color]);
            }

            return Option<Color>.None();
        }
    }
}
