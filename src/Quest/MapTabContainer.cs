/*
 * Clones each map tab prefab in list order, gives the clones map ids 1, 2, 3…, keys them by that
 * id as an int, and selects the clone that matches the owner's current map. After that, the
 * selection follows only the owner's UpdateMapEvent, which marks the matching tab selected, marks
 * all others unselected, and records the match as CurrentTab.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Quest;
using UnityEngine;

namespace Belretec.Quest {
    public class MapTabContainer : MonoBehaviour {

        [SerializeField] 
        private List<MapTab> mapTabs;
        [SerializeField]
        private GameObject tabRoot;
        
        private Dictionary<int, MapTab> tabDic = new Dictionary<int, MapTab>();
        private IStageStateOwner stateOwner;
        
        public List<MapTab> TabList {
            get { return this.tabDic.Values.ToList(); }
        }

        public MapTab CurrentTab { get; private set; }

        public void Init(IStageStateOwner stateOwner) {
            this.stateOwner = stateOwner;
            // OnDestroy removes this handler, and it skips the removal when Init never ran.
            this.stateOwner.UpdateMapEvent += OnChangeMap;
            Create();
        }

        private void OnDestroy() {
            if (stateOwner != null) {
                this.stateOwner.UpdateMapEvent -= OnChangeMap;
            }
        }

        private void OnChangeMap(long mapId) {
            MapTab selectedTab;
            var hasValue = this.tabDic.TryGetValue((int)mapId, out selectedTab);
            // An unknown id, such as map 7 when only 5 tabs exist, is logged and leaves the
            // selection and CurrentTab unchanged.
            if (!hasValue)
            {
                Debug.LogError(string.Format("Unexpected map id {0}", mapId));
                return;
            }
            SelectStageTab(selectedTab);
            CurrentTab = selectedTab;
        }

        /// <summary>
        /// Run this only once, because a second run re-adds the same keys and Dictionary.Add
        /// throws.
        /// </summary>
        public void Create() {
            foreach (var pair in this.mapTabs.Select((value, index) => new {value, index})) {
                CreateStageTab(pair.value, pair.index + 1);
            }
        }

        private MapTab CreateStageTab(MapTab origin, long mapId) {
            var questMapTab = Instantiate(origin);
            questMapTab.Init(mapId, mapId == this.stateOwner.CurrentMapId);
            if (mapId == this.stateOwner.CurrentMapId) {
                this.CurrentTab = questMapTab;
            }
            this.tabDic.Add((int) mapId, questMapTab);
            
            return questMapTab;
        }

        private void SelectStageTab(MapTab selectedTab) {
            foreach (var pair in this.tabDic) {
                var tab = pair.Value;
                tab.SetSelected(selectedTab == tab);
            }
        }
    }
}
