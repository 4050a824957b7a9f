/*
 * Opening the composition UI prepares the card effect scene as a twin second scene. Closing leaves
 * twin mode before the base close runs.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Belretec.Home;
using Belretec.Common;

namespace Belretec.Card.UI.Composition
{
    public class CompositionUISwitch : PlaneUISwitch
    {
        public override void DoAfterOpenUI()
        {
            SceneTransitionManager.Instance.TwinPrepareSecondScene(ScenePath.CardEffect);
        }

        public override IEnumerator Close()
        {
            SceneTransitionManager.Instance.ExitTwinMode();
            return base.Close();
        }
    }
}
