/*
 * Clones each tab prefab from the serialized list, numbers the clones 1, 2, 3… as difficulties in
 * list order, and keys them by that number. The clone that matches the owner's current difficulty
 * starts selected and becomes CurrentTab. Taps and SetDifficulty both go through ChangeSelection,
 * which redraws every tab, tells the state owner, and then records the new current tab.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Quest {
    public class DifficultyTabContainer : MonoBehaviour {

        [SerializeField]
        private List<DifficultyTab> difficultyTabs;
        
        private Dictionary<int, DifficultyTab> tabDic = new Dictionary<int, DifficultyTab>();
        private IStageStateOwner stateOwner;
        
        public List<DifficultyTab> TabList {
            get { return this.tabDic.Values.ToList(); }
        }

        public DifficultyTab CurrentTab { get; private set; }

        /// <summary>
        /// stateOwner must be set before Create, because CreateStageTab reads its
        /// CurrentDifficulty.
        /// </summary>
        public void Init(IStageStateOwner stateOwner) {
            this.stateOwner = stateOwner;
            Create();
        }

        /// <summary>
        /// Run this once per container, because a second run would Add the same difficulty keys
        /// again and Dictionary.Add throws.
        /// </summary>
        public void Create() {
            foreach (var pair in this.difficultyTabs.Select((value, index) => new {value, index})) {
                CreateStageTab(pair.value, pair.index + 1);
            }
        }

        public void SetDifficulty(int difficulty) {
            // Throws KeyNotFoundException for any difficulty that has no tab.
            ChangeSelection(this.tabDic[difficulty]);
        }

        private DifficultyTab CreateStageTab(DifficultyTab origin, int difficulty) {
            var difficultyTab = Instantiate(origin);
            difficultyTab.Init(difficulty, difficulty == this.stateOwner.CurrentDifficulty);
            if (difficulty == this.stateOwner.CurrentDifficulty) {
                this.CurrentTab = difficultyTab;
            }
            difficultyTab.TapAction += ChangeSelection;
            this.tabDic.Add(difficulty, difficultyTab);
            
            return difficultyTab;
        }

        private void ChangeSelection(DifficultyTab tab)
        {
            this.SelectStageTab(tab);
            // CurrentTab changes only after the owner is notified, so during OnChangeDifficulty it
            // still holds the previous tab.
            stateOwner.OnChangeDifficulty(tab);
            CurrentTab = tab;
        }
        
        private void SelectStageTab(DifficultyTab selectedTab) {
            foreach (var pair in this.tabDic) {
                var tab = pair.Value;
                tab.SetSelected(selectedTab == tab);
            }
        }
    }
}
