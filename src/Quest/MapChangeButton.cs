/*
 * Drives a previous or next arrow that moves to the nearest open map of the current quest mode.
 * OnChangeMap computes the target map id each time the owner reports a map change, and once after
 * the stage data finishes updating. It hides the arrow's graphic when there is no target, and a
 * click starts the root's map-change animation toward the target.
 */
using System.Collections;
using System.Linq;
using Belretec.Common;
using Belretec.Common.UI.Input;

namespace Belretec.Quest {
    
    public class MapChangeButton : ButtonEventTrigger {

        public enum MapButtonType {
            prev,
            next
        }
        
        
        [UnityEngine.SerializeField]
        private MapButtonType buttonType;
        private StageAreaSelectUIRoot root;
        private IStageStateOwner stateOwner;
        
        private Elrezo.Option<long> mapIdAfterTap = Elrezo.Option<long>.None();

        public void Init(IStageStateOwner stateOwner, StageAreaSelectUIRoot root) {
            this.stateOwner = stateOwner;
            this.root = root;
            onClick.AddListener(OnButtonClicked);
            stateOwner.UpdateMapEvent += OnChangeMap;
            StartCoroutine(InitAfterUpdateData());
        }

        private IEnumerator InitAfterUpdateData() {
            // Polls once per frame until the repository reports updated data, so the first target
            // is computed from the loaded map list.
            while (!StageDataRepository.Instance.IsUpdated) {
                yield return null;
            }
            OnChangeMap(this.stateOwner.CurrentMapId);
        }

        private void OnChangeMap(long newMapId) {
            var validMaps = StageDataRepository.Instance.MapList;
            // A map counts only if it belongs to the owner's quest mode, is opened, and is no
            // longer waiting for its open-map effect.
            var opendMapIds = validMaps.Where(map => map.data.questModeId == (int)this.stateOwner.Mode)
                .Where(map => map.isOpened && !map.isNeedOpenMapEffect).Select(map => map.data.id);
            
            if (buttonType == MapButtonType.prev) {
                // With open ids 1, 3 and 5 and current map 3, prev picks 1 and next picks 5. At
                // map 5, next finds nothing, so the graphic is hidden and clicks do nothing.
                this.mapIdAfterTap =  opendMapIds.Where(mapId => mapId < newMapId).OrderByDescending(mapId => mapId)
                    .FirstOpt();
            } else {
                this.mapIdAfterTap =  opendMapIds.Where(mapId => mapId > newMapId).OrderBy(mapId => mapId)
                    .FirstOpt();
            }
            this.targetGraphic.enabled = this.mapIdAfterTap.IsDefined;
        }

        private void OnButtonClicked() {
            if (this.mapIdAfterTap.IsDefined) {
                root.StartChangeMapAnimation(this.mapIdAfterTap.Get());
            }
        }

        protected override void OnDestroy() {
            // stateOwner is null when Init never ran, and in that case nothing was subscribed.
            if (stateOwner != null) {
                this.stateOwner.UpdateMapEvent -= OnChangeMap;
            }
            base.OnDestroy();
        }
    }
}
