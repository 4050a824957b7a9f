// Stand-in for TextMeshPro (TMPro): a text holder.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
    }
}
