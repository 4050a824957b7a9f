/*
 * Title-scene API observer. Whenever it is asked to replace the scene with the title, it reloads
 * the active scene and passes the optional argument along; it also reports the resource check as
 * skipped.
 */
using Belretec.Common;
using Belretec.Network;
using Belretec.Network.API;
using UnityEngine;

using Belretec.Common.UI.UICanvas;
using Belretec.Operation;

using Elrezo;
namespace Belretec.Title
{
    public class TitleAPIObserver : BasicAPIObserver
    {
        protected override void ReplaceSceneToTitle(TitleSceneArgument arg = null)
        {
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.ForceReloadActiveScene(sceneArg: arg);
        }

        public override bool IsSkipResourceCheck()
        {
            return true;
        }
    }
}
