/*
 * Places a marker at a hexagonal coordinate and toggles its particle effects; Show starts only the
 * stopped systems and Hide stops only the playing ones, so repeated calls don't restart effects.
 */
using UnityEngine;
using Belretec.Common;

namespace Belretec.Island {
    public class PlacableMarkerBuilder : MonoBehaviour {
        [SerializeField] private ParticleSystem[] effects;

        public PlacableMarkerBuilder() {

        }

        public void Init(HexagonalCoordinates coordinates) {
            this.transform.position = coordinates.WorldPosition;
        }

        public void Show() {
            foreach(var effect in effects) {
                if(effect.isStopped) { effect.Play(); }
            }
        }

        public void Hide() {
            foreach(var effect in effects) {
                if(effect.isPlaying) { effect.Stop(); }
            }
        }
    }
}
