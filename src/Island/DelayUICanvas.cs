/*
 * Keeps a UI canvas hidden when it starts and turns it back on after a two-frame wait, which runs
 * through the shared coroutine runner.
 */
using System.Collections;
using UnityEngine;

namespace Belretec.Island
{
    public class DelayUICanvas : Common.UI.UICanvas.UICanvasBehaviour
    {
        void Start()
        {
            Canvas.enabled = false;
            Common.UI.CoroutineRunner.Instance.SafeDoOnNextFrame(
                Wait2Frames(),
                () => { Canvas.enabled = true; });
        }

        IEnumerator Wait2Frames()
        {
            for (int i = 0; i < 2; i++)
            {
                yield return null;
            }
        }
    }
}
