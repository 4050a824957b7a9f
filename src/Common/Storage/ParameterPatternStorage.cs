/*
 * Storage whose Instance resolves a card's HP and attack pattern ids.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class ParameterPatternStorage : BaseStorage<ParameterPatternStorage, ParameterPatternData> {

}
}
