/*
 * Shows how many slots of the linked SelectionCollector hold a value, as a colored filled count
 * over the total, and refreshes whenever the collector raises onSelectionChanged.
 */
using Belretec.Constants;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Selection
{
    public class SelectionCounter : MonoBehaviour
    {
        [SerializeField] Text countText;
        [SerializeField] SelectionCollector collector;

        void Start()
        {
            this.collector.onSelectionChanged += OnSelectionChanged;
            this.OnSelectionChanged();
        }

        void OnSelectionChanged()
        {
            // Empty slots come back as -1, so with Count 5 and two slots set the text shows 2/5.
            var count = this.collector.GetSelectionList().FindAll(item => item != -1).Count;
            this.countText.text = "<color={0}>{1}</color>/{2}".Fmt(TextColorConst.ColorDictinoary[TextColorEnum.HighlightingBlackBack].Hexadecimal, count, collector.Count);
        }
    }
}
