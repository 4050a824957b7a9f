/*
 * Storage whose Instance resolves a main skill's areaId to its area row.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class SkillAreaStorage : BaseStorage<SkillAreaStorage, SkillAreaData> {

}
}
