/*
 * Island button that passes its click to the island scene's current child state and gives the
 * move-UI and cancel sound effects for its enabled state.
 */
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using UnityEngine;

namespace Belretec.Island
{
    public class CancelEditingButton : IslandButton
    {
        protected override void OnClickByIslandButton()
        {
            IslandSceneRoot.Instance.CurrentChild.ClickCancelEditingButton();
        }

        protected override ISoundPlayable[] EnabledButtonSEPaths
        {
            get
            {
                return new ISoundPlayable[]
                    { SoundConst.MoveUISEPath, SoundConst.CancelSEPath };
            }
        }
    }
}
