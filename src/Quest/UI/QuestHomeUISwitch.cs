/*
 * Reports this plane UI switch as prepared only while the scene's loading screen is not animating.
 */
namespace Belretec.Quest.UI
{
    using Belretec.Common;
    using Belretec.Home;
    using UnityEngine;

    public class QuestHomeUISwitch : PlaneUISwitch
    {
        public override bool IsPrepared =>
            !OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.IsLoadingScreenAnimating;
    }
}
