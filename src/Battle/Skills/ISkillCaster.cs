using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    /// <summary>
    /// What casts a skill or a status effect: a captain or a unit on the field.
    /// </summary>
    public interface ISkillCaster
    {
        Singletons Singletons { get; }
        Square Square { get; }
        Player Owner { get; }
        UnitColor Color { get; }
        Transform TransformForSkill { get; }
    }
}
