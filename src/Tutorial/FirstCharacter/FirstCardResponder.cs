/*
 * Handles a tap on a tutorial card by making this card's index the shared selection, playing the
 * select sound only when the selection actually changes.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Tutorial.FirstCharacter
{
    public class FirstCardResponder : FirstCharacterUISelectingBaseResponder
    {
        [SerializeField] private FirstCardRoot root;
        
        protected override void OnPointerClick(PointerEventData eventData)
        {
            // A flick has already selected a card, so the tap is ignored.
            if (this.isSelectedByFlick)
                return;
            if (FirstCharacterUIRoot.Instance.SelectingIndex.Value != this.root.Index)
            {
                SoundConst.SelectSEPath.Play();
            }
            FirstCharacterUIRoot.Instance.SelectingIndex.SetValue(this.root.Index);
        }
    }
}
