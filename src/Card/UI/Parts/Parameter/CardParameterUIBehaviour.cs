using Belretec.Card.UI.CardDetail;
using UnityEngine;

namespace Belretec.Card.UI.Parts.Parameter
{
    /// <summary>
    /// このパーツで利用する振る舞いを定義するクラス
    /// </summary>
    public class CardParameterUIBehaviour : CardDetailUIBehaviour
    {
    }
}
