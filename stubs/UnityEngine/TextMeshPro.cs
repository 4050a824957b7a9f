// Stand-in for TextMeshPro (TMPro): a text holder.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public float fontSize { get; set; } = 36f;
        public bool enableAutoSizing { get; set; }
        public bool richText { get; set; } = true;
        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
