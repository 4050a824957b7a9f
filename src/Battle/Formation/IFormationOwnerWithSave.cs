using System.Collections;
using Belretec.Common.Storage;

namespace Belretec.Battle.Formation
{
    /// <summary>
    /// An owner that also stores the formation chosen in FormationSelectPopup, for example a deck.
    /// </summary>
    public interface IFormationOwnerWithSave : IFormationOwner
    {
        IEnumerator SaveFormation(FormationData formation);
    }
}
