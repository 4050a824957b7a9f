/*
 * Modal window that lists bench cards. Open gets the scene's CanvasStack, opens this canvas from
 * "Card/UI/" and calls Init, which wires the close button, builds each bench slot and shows the
 * window.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using Belretec.Home.UI;
using Belretec.Network.API.Models;
using UnityEngine.SceneManagement;
using UnityEngine;

namespace Belretec.Card.UI.FormationDetail
{
    public class FormationDetailUI : AnimationUICanvasBehaviour
    {
        [SerializeField] private List<FormationDetailBenchItem> benchItems;

        [SerializeField] private ButtonEventTrigger closeButton;

        // Override

        public override bool IsPrefab => true;

        public override bool IsModal => true;

        // Public

        public static void Open(List<OwnedCardInfo> benchOwnedCardInfoList, Scene scene)
        {
            var formationDetailUI = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<FormationDetailUI>("Card/UI/");
            formationDetailUI.Init(benchOwnedCardInfoList);
        }

        public void Init(List<OwnedCardInfo> benchOwnedCardInfoList)
        {
            // Removing listeners first keeps repeated Init calls from adding more than one close
            // handler.
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(WindowClose);

            for (int i = 0; i < benchItems.Count; i++)
            {
                // The list must hold at least one entry per bench item, or indexing throws. A null
                // entry leaves that slot hidden.
                var ownedCardInfo = benchOwnedCardInfoList[i];
                benchItems[i].Build(index: i, ownedCardInfo: ownedCardInfo);
            }
            Show(null);
        }
        private void WindowClose()
        {
            Hide(null);
        }
    }
}
