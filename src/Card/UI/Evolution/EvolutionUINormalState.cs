/*
 * Stores the clicked status in the EvolutionStatus variable shared through EvolutionUIRoot.
 */
namespace Belretec.Card.UI.Evolution
{
    public class EvolutionUINormalState : EvolutionUIChildRoot
    {
        public override void ClickSelectStatusButton(SelectingEvolutionStatus status)
        {
            var variables = EvolutionUIRoot.Instance.Variables;
            variables.EvolutionStatus.SetValue(status);
        }
    }
}
