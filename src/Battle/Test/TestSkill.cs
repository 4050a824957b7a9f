/*
 * Test hook that fires a captain's skill. Start fills in the captain and skill from the scene when
 * they are missing. Test then initialises the skill and its highlight before unleashing it.
 */
using UnityEngine;
using Belretec.Battle.Skills;

namespace Belretec.Battle.Test
{
    public class TestSkill : TestSomething
    {
        public Captain captain;
        public Skill skill;
        public GameObject camp;

        void Start() {
            if (captain == null && camp != null) {
                captain = camp.GetComponentInChildren<Captain>();
            }
            if (captain != null && captain.skill == null) {
                // Falls back to the first Skill found in the scene when none is assigned.
                if (skill == null) skill = FindObjectOfType<Belretec.Battle.Skills.Skill>();
                captain.skill = skill;
            }
        }
        public override void Test()
        {
            captain.skill.Init(captain);
            captain.skill.InitHighlight();
            captain.UnleashSkill().Execute();
        }
    }
}
