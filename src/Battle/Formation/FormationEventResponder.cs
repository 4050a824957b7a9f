/*
 * Opens FormationSelectPopup when this object is clicked, after playing the OKSEPath sound. It
 * passes along the IFormationOwner found on the same GameObject in DoStart; if there is none, the
 * owner is null and the popup keeps its defaults.
 */
using UnityEngine;

namespace Belretec.Battle.Formation
{
    public class FormationEventResponder : Belretec.Common.UI.Input.Single.EventResponder
    {
        private IFormationOwner owner;

        override protected void DoStart()
        {
            base.DoStart();
            owner = this.GetComponent<IFormationOwner>();
        }

        override protected void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            Belretec.Common.Sounds.CriWare.ISoundPlayableExtension.Play(Belretec.Constants.SoundConst.OKSEPath);
            FormationSelectPopup.Open(this.gameObject.scene, owner);
        }
    }
}
