/*
 * Storage of personality rows with no lookups beyond its base class.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class PersonalityStorage : BaseStorage<PersonalityStorage, PersonalityData> {

}
}
