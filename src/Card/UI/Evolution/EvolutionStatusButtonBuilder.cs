/*
 * Keeps a pair of button visuals for one evolution status filter in step with the shared status in
 * EvolutionUIRoot. Start subscribes to that status's Changing event and fetches the
 * EvolutionStatusButtonResponder on the same GameObject, which reads this component's status when
 * the button is clicked.
 */
using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionStatusButtonBuilder : MonoBehaviour
    {
        [SerializeField]
        private GameObject selectingButtonObject;
        [SerializeField]
        private GameObject unselectingButtonObject;
        [SerializeField]
        private SelectingEvolutionStatus selectingEvolutionStatus;

        private EvolutionStatusButtonResponder responder;
        public SelectingEvolutionStatus SelectingEvolutionStatus => selectingEvolutionStatus;
        
        private void Start()
        {
            EvolutionUIRoot.Instance.Variables.EvolutionStatus.Changing += OnSelectingEvolutionStatusChanging;
            responder = gameObject.GetComponent<EvolutionStatusButtonResponder>();
        }

        private void OnDestroy()
        {
            // The root may already be gone when this object is destroyed, so the unsubscribe is
            // skipped in that case.
            if (EvolutionUIRoot.Instance != null)
            {
                EvolutionUIRoot.Instance.Variables.EvolutionStatus.Changing -= OnSelectingEvolutionStatusChanging;
            }
        }

        private void OnSelectingEvolutionStatusChanging(SelectingEvolutionStatus newStatus)
        {
            // Exactly one of the two objects ends up active. The matching button shows its
            // selected look and has its responder disabled; every other button shows its
            // unselected look and is enabled.
            var selecting = newStatus == SelectingEvolutionStatus;
            selectingButtonObject.SetActive(selecting);
            unselectingButtonObject.SetActive(!selecting);
            if (selecting)
            {
                responder.SetDisabledState();
            }
            else
            {
                responder.SetEnabledState();
            }
        }
    }
}
