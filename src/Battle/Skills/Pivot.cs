/*
 * Base for pivot components, tying each one to a Skill and its Singletons.
 */
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class Pivot : MonoBehaviour
    {
        public Skill caster;
        public Singletons Singletons { get { return caster.Singletons; } }
    }
}
