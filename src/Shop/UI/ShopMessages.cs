/*
 * Holds the shop's fixed Japanese UI text, format templates and price thresholds as constants,
 * plus two color codes read from TextColorConst when the class is first used. The price templates
 * take a color code at {0} and an amount at {1}. The "#,0" format prints the amount with thousands
 * separators and no decimals. ShowcaseProductPriceBuilder fills these templates through Fmt. The
 * class derives from MonoBehaviour but all its members are constants or statics.
 */
using UnityEngine;
using Belretec.Constants;

namespace Belretec.Shop.UI
{
    public class ShopMessages : MonoBehaviour
    {

        // ================ //
        // 特殊なボタンのテキスト //
        // ================ //
        public const string ShopTitle = "ショップ";

        /// <summary>
        /// {0} is a gem count, so 1500 is shown as 1,500.
        /// </summary>
        public const string PaymentItemName = "ジェム{0:#,0}個";                                                           // 支払い画面で使用
        /// <summary>
        /// {0} is the product name and {1} the count, printed with thousands separators.
        /// </summary>
        public const string DoYouBuy = "{0}を{1:#,0}個購入しますか？";                                                     // 購入しますか？確認ダイアログ

        public const string DoYouBuyOneProduct = "{0}を購入しますか？";
        public const string SuccessBuy = "{0}を{1:#,0}個購入しました";                                                     // 購入完了時のメッセージ
        public const string SuccessBuyOneProduct = "{0}を購入しました";
        public const string LackCost = "{0}が不足しています";                                                              // 購入時のダイアログ
        /// <summary>
        /// {0} appears twice, so a single argument names the lacking resource in both the warning
        /// and the purchase question.
        /// </summary>
        public const string LackCostDoYouBuy = "{0}が不足しています\n{0}を購入しますか？";
        public const string ProccesingPayment = "購入処理中です。しばらくお待ち下さい";
        public const string AppolonServerCommunicationError = "通信に失敗しました\n次回この画面を開いた際に商品が付与されます";
        public const string FailureBuy = "購入に失敗しました";
        public const string FailureSupply = "食料補給に失敗しました";
        public const string UnabailableProduct = "この商品は現在ご購入いただけません。\nしばらくお待ちください";     // 購入時に販売期間外/販売終了で使用

        /// <summary>
        /// {0} is a color code for the count at {1}.
        /// </summary>
        public const string ProductPurchaseCount = "<color={0}>{1:#,0}</color>個";

        // ===================================================================//
        // ジェムを支払う場合の文言・確認                                      //
        // ===================================================================//
        public const string GemProductCostFormat = "<color={0}>{1:#,0}</color>";                                                                    // 価格の表示フォーマット
        public const string GemProductPurchaseLabel = "消費ジェム";                                                       // 商品詳細に表示する文言

        public const string GemProductPurchaseConfirmation = "本当にこのアイテムを購入しますが、よろしいでしょうか？";
        /// <summary>
        /// Gem price threshold that goes with the gem confirmation text above.
        /// </summary>
        public const int ProductGemPriceConfirmationThreshold = 10;

        public const string GemProductTooMuchCostMessage = "ジェムを大量に消費しますがよろしいでしょうか？";

        // ========================================================== //
        // 現金を支払う場合の文言・確認                               //
        // ========================================================== //
        public const string RealMoneyProductCostFormat = "<color={0}>{1:#,0}</color> 円";                                                                      // 価格の表示フォーマット
        public const string RealMoneyProductPurchaseLabel = "価格";                                                       // 商品詳細に表示する文言

        public const string RealMoneyProductPurchaseConfirmation = "本当にこのアイテムを購入しますが、よろしいでしょうか？";
        /// <summary>
        /// Real-money price threshold that goes with the confirmation text above; it is ten times
        /// the gem threshold.
        /// </summary>
        public const int ProductRealMoneyPriceConfirmationThreshold = 100;

        public const string RealMoneyProductTooMuchCostMessage = "現金を大量に消費しますがよろしいでしょうか？";

        //  通常時の色
        public static readonly string NormalColorCode = TextColorConst.ColorDictinoary[TextColorEnum.NormalWhite].Hexadecimal;

        //  注意喚起時の背景色（黒塗り）
        public static readonly string AttentionColorCode = TextColorConst.ColorDictinoary[TextColorEnum.HighlightingBlackBack].Hexadecimal;
    }
}
