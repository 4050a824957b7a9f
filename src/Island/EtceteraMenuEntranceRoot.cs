/*
 * Root behaviour of the etcetera menu entrance. It reports itself prepared one frame after Start.
 * Both its back button and its home button transition to the home entrance plane UI in the same
 * scene.
 */
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using System.Collections;
using Belretec.Home;
using Belretec.Common.Sounds.CriWare;
using UnityEngine;
using Belretec.Common.Sounds;

namespace Belretec.Island
{
    public class EtceteraMenuEntranceRoot : MonoBehaviour, IBackButtonOwner, IHomeButtonOwner, IPlaneUIStarter
    {
        bool is_prepared = false;

        public bool IsPrepared
        {
            get
            {
                return is_prepared;
            }
        }

        IEnumerator Start()
        {
            // Waiting one frame keeps IsPrepared false for the whole first frame after Start.
            yield return null;
            is_prepared = true;
        }

        public void ClickBackButton()
        {
            PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.HomeEntrance, gameObject.scene);
        }
        public void ClickHomeButton()
        {
            PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.HomeEntrance, gameObject.scene);
        }
    }
}
