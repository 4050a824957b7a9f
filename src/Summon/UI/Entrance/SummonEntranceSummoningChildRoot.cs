/*
 * Handles the summoning state: on entry it checks that the gacha's event is still running, backs
 * up the encyclopedia and sends the draw request. Success hands the response to
 * SummonEntranceRoot.StartSummonEffect, while an ended event or a request error shows a dialog
 * whose close reopens the summon screen.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Home;
using Belretec.Network;
using Belretec.Summon.UI.Models;
using UnityEngine;

namespace Belretec.Summon.UI.Entrance
{
    public class SummonEntranceSummoningChildRoot : SummonEntranceChildRoot
    {
        private static readonly string Message = "この召喚はすでに終了しました。";
        public override void OnChangeState(SummonEntranceRoot root)
        {
            PlayGacha();
        }

        private static void PlayGacha()
        {
            var gachaModel = GachaModel();
            var scene = SummonEntranceRoot.Instance.gameObject.scene;
            // Availability is checked against the current time, so an event that has ended by now
            // is caught here before any request is sent.
            var now = TimeUtility.GetNow();
            if (!gachaModel.IsAvailable(now))
            {
                CommonDialog.OpenDialogL(Message, scene, 
                    () => PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.Summon,scene,null));
                return;
            }

            // The backup is taken before the request, so it holds the encyclopedia as it was
            // before this draw.
            SummonEntranceRoot.Instance.newCardDetector.BackupEnchyclopedia();
            var gachaManager = NetworkMaster.Instance.GachaManager;
            CoroutineRunner.Instance.SafeStartCoroutine(gachaManager.DrawGachaEnumerator(gachaModel.gachaId,result =>
            {
                
                if (result.Success)
                {
                    SummonEntranceRoot.Instance.StartSummonEffect(gachaModel.gachaCategoryId, gachaModel.gachaId,result.Result);
                    return;
                }
                result.ErrorHandling(errorCode =>
                {
                    CommonDialog.OpenErrorDialogL(errorCode, scene,
                        () => PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.Summon,scene,null));
                });
            }));
        }

        /// <summary>
        /// The draw starts from OnChangeState, so this and the remaining overrides only log a
        /// warning in this state.
        /// </summary>
        public override void PlayGacha(GachaModel gachaModel)
        {
            Debug.LogWarning("Do not call this");
        }

        public override void Close()
        {
            Debug.LogWarning("Do not call this");
        }

        public override void ClickBackButton()
        {
            Debug.LogWarning("Do not call this");
        }

        public override void ClickHomeButton()
        {
            Debug.LogWarning("Do not call this");
        }
    }
}
