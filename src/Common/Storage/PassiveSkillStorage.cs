/*
 * Storage whose Instance resolves a card's passiveSkillId to its passive skill.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class PassiveSkillStorage : BaseStorage<PassiveSkillStorage, PassiveSkillData> {

}
}
