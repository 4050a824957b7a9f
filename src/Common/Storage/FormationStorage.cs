/*
 * Singleton cache of formation records with id-ordered loading from BaseStorage.
 */
namespace Belretec.Common.Storage
{
    public class FormationStorage : BaseStorage<FormationStorage, FormationData>
    {
    }
}
