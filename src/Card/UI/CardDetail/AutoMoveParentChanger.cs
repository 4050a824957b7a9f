/*
 * Moves a RectTransformAutoMover element between two parent transforms, one for the selected state
 * and one for the unselected state. Each switch keeps the element's world pose and then sets the
 * mover's position destination to zero, so the element glides to its new place instead of jumping
 * there.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using UnityEngine;

namespace Belretec.Card.UI.CardDetail
{
    public class AutoMoveParentChanger : MonoBehaviour
    {
        [SerializeField] protected RectTransformAutoMover element = null;
        [SerializeField] protected Transform unselectingParentTransform = null;
        [SerializeField] protected Transform selectingParentTransform = null;

        public void ChangeUnselectingParent()
        {
            element.transform.SetParent(this.unselectingParentTransform, true);
            element.SetPositionDestination(Vector3.zero);
        }

        public void ChangeSelectingParent()
        {
            element.transform.SetParent(this.selectingParentTransform, true);
            element.SetPositionDestination(Vector3.zero);
        }
    }
}
