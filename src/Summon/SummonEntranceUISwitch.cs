/*
 * Ties the summon entrance screen to twin-scene mode: once the screen opens, the summon effect
 * scene is prepared as the second scene, and closing leaves twin mode before the base close runs.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.UI.SceneTransition;
using Belretec.Constants;
using Belretec.Home;

namespace Belretec.Summon
{
    public class SummonEntranceUISwitch : PlaneUISwitch
    {
        public override void DoAfterOpenUI()
        {
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinPrepareSecondScene(ScenePath.SummonEffect);
        }

        public override IEnumerator Close()
        {
            // Close has no yield of its own, so twin mode is left as soon as Close is called,
            // before the base coroutine is iterated.
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.ExitTwinMode();
            return base.Close();
        }
    }
}
