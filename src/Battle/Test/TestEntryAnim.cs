/*
 * Test hook that plays the entry animation of every unit on the field's normal squares at the same
 * time. Squares without a unit are skipped, and all the animations start together in one parallel
 * collection.
 */
using UnityEngine;
using Belretec.Common;

namespace Belretec.Battle.Test
{
    public class TestEntryAnim : TestSomething
    {
        public Field field;
        public override void Test()
        {
            AnimationBlockLibrary.ParallelAnimationCollection a = new AnimationBlockLibrary.ParallelAnimationCollection();
            foreach( var s in field.AllNormalSquares) {
                Unit u = s.unit;
                if (u == null) continue;
                a.Add(u.EntryAnim());

            }
            a.Execute();
        }
    }
}
