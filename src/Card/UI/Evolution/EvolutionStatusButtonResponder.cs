/*
 * Turns a click into ClickSelectStatusButton on EvolutionUIRoot's current child, passing the
 * status held by the EvolutionStatusButtonBuilder on the same GameObject. That builder is fetched
 * in Start, after base.Start.
 */
using Belretec.Common.UI.Input;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionStatusButtonResponder : ButtonEventTrigger
    {
        private EvolutionStatusButtonBuilder builder;
        
        protected override void Start()
        {
            base.Start();
            builder = gameObject.GetComponent<EvolutionStatusButtonBuilder>();
            onClick.AddListener(SelectStatus);
        }
        
        private void SelectStatus()
        {
            EvolutionUIRoot.Instance.CurrentChild.ClickSelectStatusButton(builder.SelectingEvolutionStatus);
        }
    }
}
