/*
 * Passes back and home button clicks, and its own Start, to the scene's
 * StageStateMonoBehaviour<StageUIRoot> singleton. That object, not this view, decides what each
 * action does.
 */
namespace Belretec.Quest.UI
{
    using Belretec.Card.UI;
    using Belretec.Common;
    using UnityEngine;
    using UnityEngine.UI;

    public class QuestHomeUI : MonoBehaviour, Card.UI.BackButton.IBackButtonOwner, Card.UI.HomeButton.IHomeButtonOwner
    {
        public void ClickBackButton()
        {
            OneSceneSingletonMonoBehaviour<StageStateMonoBehaviour<StageUIRoot>>.Instance.OnClickBackButton();
        }

        public void ClickHomeButton()
        {
            OneSceneSingletonMonoBehaviour<StageStateMonoBehaviour<StageUIRoot>>.Instance.OnClickHomeButton();
        }

        public void Start()
        {
            OneSceneSingletonMonoBehaviour<StageStateMonoBehaviour<StageUIRoot>>.Instance.OnShow();
        }
    }
}
