using Belretec.Common.Storage;
using Elrezo;

namespace Belretec.Battle.Formation
{
    /// <summary>
    /// What FormationSelectPopup reports to: the formation tapped, and the one to mark as current.
    /// </summary>
    public interface IFormationOwner
    {
        void OnTap(FormationData formation);
        Option<FormationData> CurrentFormationOpt();
    }
}
