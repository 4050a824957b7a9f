/*
 * Holds a replay header row's text label, set from the plan's header text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Quest.ScenarioReplay {
    public class ScenarioReplayHeader : MonoBehaviour {
        [SerializeField]
        private Text headerText;

        public void Init(string header) {
            headerText.text = header;
        }
    }
}
