/*
 * Fills the rarity icon, the next-rarity-point text, the point gauge and the rank-up mark from a
 * parameter builder source. Init copies the serialized references into a parts struct, and Build
 * passes that struct to the extension methods that do the work. Every part is null-checked, so any
 * part that is left unassigned is skipped. Without rarity data the text reads "？？", the gauge is
 * empty, and both are hidden.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Parts.Parameter
{
    public class CardRarityIconBuilder : CardRarityIconUIBehaviour
    {
        public Image rarityIconImage;

        public Text nextRarityPointText;
        public Gauge rarityPointGauge;

        public Image rarityUpImage;


        /// <summary>
        /// A struct copy: if Init has not run before Build, every field is null and all parts are
        /// skipped.
        /// </summary>
        CardRarityIconUIParts parts;

        public void Init()
        {
            parts.rarityIconImage = rarityIconImage;
            parts.nextRarityPointText = nextRarityPointText;
            parts.rarityPointGauge = rarityPointGauge;
            parts.rarityUpImage = rarityUpImage;
        }

        public void Build(
            CardParameterBuilderSource source)
        {
            this.SetParameter(source, parts);
        }
    }

    public class CardRarityIconUIBehaviour : CardDetailUIBehaviour
    {

    }

    public static class CardRarityIconlUIExtension
    {
        const string RarityPointSuffix = "rp";

        // MapFunc
        private static MapFunc<long, string> cof = (r) => {
            return r + RarityPointSuffix;
        };

        /// <summary>
        /// Sets the icon first, then the point text, the gauge and the rank-up mark.
        /// </summary>
        public static void SetParameter(this CardRarityIconBuilder rb, CardParameterBuilderSource source, CardRarityIconUIParts parameterParts)
        {
            SetParameterByRarity(source, parameterParts);
            SetParameterByRarityPoint(source, parameterParts);
        }

        public static void SetParameterByRarity(
            CardParameterBuilderSource source,
            CardRarityIconUIParts parameterParts)
        {
            var raritySource = source.RaritySource();
            // With no rarity source, the icon is left as it was.
            if (raritySource != null)
            {
                var rarityData = raritySource.RarityData;
                //icon
                if (parameterParts.rarityIconImage != null)
                {
                    parameterParts.rarityIconImage.LoadOrBlankFromResources(rarityData.CardDetailIconImagePath);
                }
            }
        }

        private static void SetParameterByRarityPoint(
            CardParameterBuilderSource source,
            CardRarityIconUIParts parameterParts)
        {
            var raritySource = source.RaritySource();
            if (raritySource == null)
            {
                SetParameterByRarityPointUndefined(parameterParts);
                return;
            }

            var rarityData = raritySource.RarityData;
            var rarityPoint = raritySource.CurrentRarityPoint;

            // Values are written before visibility is decided, so hidden parts still hold current
            // data.
            SetParameterByRarityPointDefined(rarityData, rarityPoint, parameterParts);

            //ランクアップ
            if (parameterParts.rarityUpImage != null)
            {
                // The rank-up image is shown only while IsRankUp is true.
                parameterParts.rarityUpImage.enabled = raritySource.IsRankUp;
            }

            // Visibility follows whether a rarity point is defined, independent of the values just
            // written.
            SetParameterActiveByRarityPoint(source.IsRarityPointDefined(), parameterParts);
        }

        private static void SetParameterByRarityPointDefined(
            RarityData rarityData,
            long rarityPoint,
            CardRarityIconUIParts parameterParts)
        {
            // With no next rarity step, the text reads "---" and the remaining points count as 0.
            var nextRarityPointOption = RarityData.GetNextRarityPoint(rarityPoint);
            var nextRarityPoint = nextRarityPointOption.GetOrElse(0);

            //レアレベル
            if (parameterParts.nextRarityPointText != null)
            {
                parameterParts.nextRarityPointText.text =
                    nextRarityPointOption.Map(cof).GetOrElse("---");
            }

            //レアポイント
            var maxNextRarityPointOption = RarityData.GetMaxNextRarityPoint(rarityPoint);
            // The gauge fills by points earned: with max 100 and 30 remaining it shows 70 of 100;
            // if neither option has a value it shows 1 - 0 = 1 of 1, full.
            var maxNextRarityPoint = maxNextRarityPointOption.GetOrElse(1);
            if (parameterParts.rarityPointGauge != null)
            {
                parameterParts.rarityPointGauge.SetDestination(
                    maxNextRarityPoint - nextRarityPoint, maxNextRarityPoint, 0);
            }
        }

        private static void SetParameterByRarityPointUndefined(
            CardRarityIconUIParts parameterParts)
        {
            //レアレベル
            if (parameterParts.nextRarityPointText != null)
            {
                parameterParts.nextRarityPointText.text = "？？";
            }

            //レアポイント
            if (parameterParts.rarityPointGauge != null)
            {
                // Empty gauge, 0 of 1.
                parameterParts.rarityPointGauge.SetCurrent(0, 1, 0);
            }

            SetParameterActiveByRarityPoint(false, parameterParts);
        }

        private static void SetParameterActiveByRarityPoint(
            bool active,
            CardRarityIconUIParts parameterParts)
        {
            //レアレベル
            if (parameterParts.nextRarityPointText != null)
            {
                parameterParts.nextRarityPointText.gameObject.SetActive(active);
            }

            //レアポイント
            if (parameterParts.rarityPointGauge != null)
            {
                parameterParts.rarityPointGauge.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Resets only the rarity-point parts; the icon is left as it was.
        /// </summary>
        private static void SetParameterUndefined(
            CardRarityIconUIParts parameterParts)
        {
            SetParameterByRarityPointUndefined(parameterParts);
        }
    }
}
