/*
 * A named parameter pattern that growth rows reference through patternId.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class ParameterPatternData : BaseStorageData {

    public string name;                 // パターン名

}
}
