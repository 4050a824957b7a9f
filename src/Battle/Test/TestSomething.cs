/*
 * Base class for test components; each subclass puts its check in Test.
 */
using UnityEngine;

namespace Belretec.Battle.Test
{
    public  abstract class TestSomething : MonoBehaviour
    {
        public abstract void Test();
    }
}
