/*
 * Holds the scene references for every parameter element and builds them from a source object.
 * Awake, and Init before each use, copy the serialized fields into the parameterParts bundle.
 * Build then passes that bundle and the source to the SetParameter extension, which does all the
 * drawing. Only the fields copied in SetupParts reach the extension.
 */
using Belretec.Common.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Parts.Parameter
{
    /// <summary>
    /// カードパラメータ表示をビルドするクラス
    /// </summary>
    public class CardParameterUIBuilder : CardParameterUIBehaviour
    {
        //  レアリティ
        public Text rarityNameText;
        public Image rarityLimitBreakIcon;
        public Gauge rarityPointGauge;
        public Text currentAndMaxRarityPointText;
        public Image rarityUpIcon;
        public Text nextRarityLabel;
        public Text nextRarityPoint;
        
        //  レベル
        public Text currentAndMaxLevelText;
        public Text currentAndMaxLevelWithDiffText;
        public Text currentLevelText;
        public Image levelUpIcon;
        public Image currentOrMaxLevelUpIcon;
        public GameObject experience;
        public Gauge experienceGauge;
        public Text nextExperience;
        public Text currentAndMaxExperienceText;

        //  パラメタ
        public Image hpUpIcon;
        public Text currentAndDiffHpText;
        public Text currentHpText;
        
        public Image attackUpIcon;
        public Text currentAndDiffAttackText;
        public Text currentAttackText;
        
        public Image weaponImage;
        public Text currentSpeedText;
        public Image speedUpIcon;
        
        public Text costText;
        public Image costUpIcon;
        
        /// <summary>
        /// The bundle of part references passed to the extension; it is refilled from the inspector
        /// fields by every SetupParts call.
        /// </summary>
        private CardParameterUIParts parameterParts;
        
        /// <summary>
        /// Fills the bundle as soon as the component wakes, so Build works even without an earlier
        /// Init.
        /// </summary>
        private void Awake()
        {
            SetupParts();
        }

        /// <summary>
        /// 各表示部分の設定
        /// </summary>
        private void SetupParts()
        {
            parameterParts.rarityNameText = rarityNameText;
            parameterParts.rarityLimitBreakIcon = rarityLimitBreakIcon;
            parameterParts.rarityPointGauge = rarityPointGauge;
            parameterParts.currentAndMaxRarityPointText = currentAndMaxRarityPointText;
            parameterParts.rarityUpIcon = rarityUpIcon;
            parameterParts.nextRarityLabel = nextRarityLabel;
            parameterParts.nextRarityPoint = nextRarityPoint;
            
            parameterParts.currentAndMaxLevelText = currentAndMaxLevelText;
            parameterParts.currentAndMaxLevelWithDiffText = currentAndMaxLevelWithDiffText;
            parameterParts.currentLevelText = currentLevelText;
            parameterParts.levelUpIcon = levelUpIcon;
            parameterParts.currentOrMaxLevelUpIcon = currentOrMaxLevelUpIcon;
            parameterParts.experienceGauge = experienceGauge;
            // The inspector field nextExperience feeds the part named nextExperienceText.
            parameterParts.nextExperienceText = nextExperience;
            parameterParts.currentAndMaxExperienceText = currentAndMaxExperienceText;
            
            parameterParts.hpUpIcon = hpUpIcon;
            parameterParts.currentHpText = currentHpText;
            
            parameterParts.attackUpIcon = attackUpIcon;
            parameterParts.currentAttackText = currentAttackText;
            
            parameterParts.speedUpIcon = speedUpIcon;
            parameterParts.currentSpeedText = currentSpeedText;
            
            parameterParts.weaponImage = weaponImage;
            
            parameterParts.costText = costText;
            parameterParts.costUpIcon = costUpIcon;
        }

        /// <summary>
        /// 親の初期化処理から呼ばれるビルダーの初期化処理
        /// </summary>
        public void Init()
        {
            // Copying again here makes the bundle match the current inspector fields even if Awake
            // has not run yet.
            SetupParts();
        }

        /// <summary>
        /// ビルドのエントリーポイント
        /// </summary>
        /// <param name="source">ビルドに必要な情報</param>
        public void Build(CardParameterBuilderSource source)
        {
            //  エクステンションのメソッドを使ってビルド
            this.SetParameter(source, parameterParts);
        }
        
    }
}
