/*
 * Subscribes an empty handler to the selector's ChangeFormation event before calling Init with a
 * no-op callback, so page changes are received but ignored.
 */
using UnityEngine;

namespace Belretec.Battle.Formation
{
    public class FormationSelectTest : MonoBehaviour
    {
        public FormationSelector selector;
        // Use this for initialization
        void Start()
        {
            selector.ChangeFormation += OnChangeFormation;
            selector.Init(() => { });

        }

        private void OnChangeFormation(object sender, FormationSelector.FormationEventArgs formation)
        {
        }
    }
}
