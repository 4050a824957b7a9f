/*
 * Wires a button so that clicking it pushes the MyPage plane UI, chosen through the simple
 * decider, onto this scene's PlaneParentUIRoot.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;
using Belretec.Home;
using UnityEngine;

namespace Belretec.Island.Etc.Parts
{
    public class MyPageButton : MonoBehaviour
    {
        [SerializeField]
        ButtonEventTrigger buttonEventTrigger = default;

        void Start()
        {
            // Clearing first leaves Open as the only click handler, even if listeners were
            // assigned in the Inspector.
            this.buttonEventTrigger.onClick.RemoveAllListeners();
            this.buttonEventTrigger.onClick.AddListener(Open);
        }

        public void Open()
        {
            SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene)
                .PushUI(PlaneUIDecider.SimpleDecider(PlaneUIName.MyPage));
        }
    }
}
