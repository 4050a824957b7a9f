/*
 * Colors a news row's category tag and sets its text according to the entry's category. Important
 * and Event each have their own color and text. Every other category, including All and None,
 * falls back to the general-notice style. The colors are RGB values in the 0 to 1 range.
 */
using UnityEngine;
using UnityEngine.UI;

using Belretec.Operation.Data;
using Belretec.Common.Enum;

namespace Belretec.Operation.UI
{
    public class NewsScrollItemLabel : MonoBehaviour
    {
        [SerializeField] Image baseImage;
        [SerializeField] Text label;

        static readonly Color InfoColor = new Color(0.415686274509804f, 0.886274509803922f, 0.396078431372549f);
        static readonly string InfoText = "お知らせ";

        static readonly Color ImportantColor = new Color(1f, 0.474509803921569f, 0.474509803921569f);
        static readonly string ImportantText = "重要";

        static readonly Color EventColor = new Color(0.356862745098039f, 0.654901960784314f, 1f);
        static readonly string EventText = "イベント";

        public void Init(NewsInfo info)
        {
            switch (info.Category)
            {
                case NewsCategory.Important:
                    this.baseImage.color = ImportantColor;
                    this.label.text = ImportantText;
                    break;
                case NewsCategory.Event:
                    this.baseImage.color = EventColor;
                    this.label.text = EventText;
                    break;
                default:
                    this.baseImage.color = InfoColor;
                    this.label.text = InfoText;
                    break;
            }
        }
    }
}
