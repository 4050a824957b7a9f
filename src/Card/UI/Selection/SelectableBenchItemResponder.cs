/*
 * Turns a click on a bench slot into SelectManager.SelectBenchItem with the slot's BenchId and
 * plays the tap sound; the sound plays whenever a manager is present, even if CanSelectBench
 * refuses the slot.
 */
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
    public class SelectableBenchItemResponder : MonoBehaviour
    {
    }

    public class SelectableBenchItemResponder<TItem> : BenchItemResponder<TItem>
        where TItem : SelectableBenchItem
    {
        protected override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            var selectionManager = benchItem.SelectManager;
            if (selectionManager != null)
            {
                selectionManager.SelectBenchItem(benchItem.BenchId);
                Common.Sounds.CriWare.ISoundPlayableExtension.Play(SoundConst.TapEnabledButtonSEPath);
            }
        }
    }
}
