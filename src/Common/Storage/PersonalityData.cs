/*
 * A personality row holding a priority number and a free-text note.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class PersonalityData : BaseStorageData {

    public int priority;
    public string note;
}
}
