/*
 * A decider that keeps its screen name but delivers its argument on the first Decide only; later
 * runs clear it.
 */
using System;
using System.Collections;

namespace Belretec.Home
{
    public class PlaneUIOneTimeArgumentDecider : PlaneUIDecider
    {
        private bool isFirst = true;

        public PlaneUIOneTimeArgumentDecider(PlaneUIName uiName, Object uiArg = null)
        {
            UIName = uiName;
            UIArg = uiArg;
        }

        public override IEnumerator Decide()
        {
            yield return null;

            // The first frame is yielded before the argument is cleared, so even a second run
            // keeps UIArg for one frame.
            if (isFirst)
            {
                isFirst = false;
            }
            else
            {
                UIArg = null;
            }
        }
    }
}
