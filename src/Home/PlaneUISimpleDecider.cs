/*
 * A decider that returns the given screen name and argument unchanged after waiting one frame.
 */
using System.Collections;

namespace Belretec.Home
{
    public class PlaneUISimpleDecider : PlaneUIDecider
    {
        public PlaneUISimpleDecider(PlaneUIName uiName, object uiArg = null)
        {
            UIName = uiName;
            UIArg = uiArg;
        }

        public override IEnumerator Decide()
        {
            yield return null;
        }
    }
}
