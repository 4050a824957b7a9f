/*
 * Handles clicks while the present box is idle. Choosing a category or group stores it and reloads
 * from page 1. Receiving presents, either one by id or all on the current page, puts the root in
 * Waiting and sends the ids. An error shows a dialog that leads back to the title; success shows
 * the receipt dialog, and closing it reloads the page.
 */
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using Belretec.Common;
using Belretec.Common.UI;
using Elrezo.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Belretec.PresentBox {
    public class PresentBoxUINormalState : PresentBoxUIChildRoot {
        public override void ClickSelectFilterButton(SelectingPresentBoxCategory filter) {
            // The value must be set before RequestUpdate, because the load reads the filter when
            // it starts fetching.
            PresentBoxUIRoot.Instance.Variables.PresentBoxCategory.SetValue(filter);
            PresentBoxUIRoot.Instance.UIBuilder.RequestUpdate(1);
        }

        public override void ClickSelectGroupButton(SelectingPresentBoxGroup group) {
            PresentBoxUIRoot.Instance.Variables.PresentBoxGroup.SetValue(group);
            PresentBoxUIRoot.Instance.UIBuilder.RequestUpdate(1);
        }

        public override void ClickGetPresentButton(long presentInfoId) {
            var ids = new List<long>();
            ids.Add(presentInfoId);
            GetPresents(ids);
        }

        public override void ClickGetPresentsOnPageButton() {
            // ToList copies the ids now, so a later load that replaces PresentBoxIdsOnPage does
            // not alter the list being sent.
            GetPresents(PresentBoxUIRoot.Instance.Variables.PresentBoxIdsOnPage.Value.ToList());
        }

        private void GetPresents(List<long> presentBoxInfoIds) {

            PresentBoxUIRoot.Instance.ChangeState(PresentBoxState.Waiting);

            StartCoroutine(NetworkMaster.Instance.PresentManager.ReceiveEnumerator(presentBoxInfoIds, (result) => {

                // On error the root stays in Waiting until the forced move to the title scene.
                if (result.HasError) {
                    PopUp.OpenDialog("プレゼントの受け取りに失敗しました\nタイトルに戻ります。", gameObject.scene, () => {
                        SceneTransitionManager.Instance.ForceReplaceScene(ScenePath.Title, null, null, null);
                    });
                }
                else {
                    ReceiptResultUICanvas.OpenFromPresentBox(presentBoxInfoIds, gameObject.scene, () => {
                        // The box may already be gone when the dialog closes, so the root is
                        // checked before its state is reset and the page reloaded. The reload
                        // ends in Normal, so it starts only here, once the dialog has closed.
                        if (PresentBoxUIRoot.Instance != null) {
                            PresentBoxUIRoot.Instance.ChangeState(PresentBoxState.Normal);
                            PresentBoxUIRoot.Instance.UIBuilder.RequestUpdate(PresentBoxUIRoot.Instance.Variables.CurrentPage.Value);
                        }
                    });

                    // The returned present list goes into the cache right after the receipt dialog
                    // is opened.
                    PresentBoxCache.Instance.Overwrite(result.Result.presentBoxList);
                }

            }));
        }
    }
}
