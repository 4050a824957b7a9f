/*
 * Button that sends a click, carrying the model given last, to whichever entrance state is
 * current; that state decides how to respond, such as by opening confirmation.
 */
using Belretec.Common.UI.Input;
using Belretec.Summon.UI.Entrance;
using Belretec.Summon.UI.Models;
using UnityEngine;

namespace Belretec.Summon.UI.Parts
{
    public class PlayGachaButtonResponder : ButtonEventTrigger
    {
        GachaModel gachaModel;

        protected override void Start()
        {
            base.Start();
        }

        public void SetGachaModel(GachaModel model)
        {
            gachaModel = model;
            // Clearing first keeps exactly one PlayGacha handler across repeated SetGachaModel
            // calls.
            onClick.RemoveAllListeners();
            onClick.AddListener(PlayGacha);
        }

        void PlayGacha()
        {
            SummonEntranceRoot.Instance.CurrentChild.PlayGacha(gachaModel);
        }
    }
}
