/*
 * Hooks the evolution screen into twin-scene transitions. After the UI opens, the card effect
 * scene is prepared as the second scene, which the success path later swaps to, and closing leaves
 * twin mode before the base close runs.
 */
using Belretec.Card.Effect;
using Belretec.Common;
using Belretec.Home;
using System.Collections;

namespace Belretec.Card.UI.Evolution
{
    /// <summary>
    ///     進化の状態に応じた種々の処理を行うクラス。
    /// </summary>
    public class EvolutionUISwitch : PlaneUISwitch
    {
        public override void DoAfterOpenUI()
        {
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinPrepareSecondScene(ScenePath.CardEffect, null, null, null);
        }

        /// <summary>
        /// UIを閉じるときに呼ばれる処理。
        /// </summary>
        public override IEnumerator Close()
        {
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.ExitTwinMode();
            return base.Close();
        }
    }
}
