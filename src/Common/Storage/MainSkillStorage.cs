/*
 * Storage whose Instance resolves a card's mainSkillId to its active skill row.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class MainSkillStorage : BaseStorage<MainSkillStorage, MainSkillData> {

}
}
