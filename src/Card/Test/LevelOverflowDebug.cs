/*
 * Debug screen that checks the level and experience conversions for a test card whose base HP and
 * attack are 100 and whose parameter patterns are 0. It turns the level typed into LevelInput into
 * total experience, HP and attack. It turns the experience typed into ExpInput back into a level
 * with its HP and attack, then writes both results to text.
 */
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.Test
{
    public class LevelOverflowDebug : MonoBehaviour
    {
        public Text text;

        public InputField ExpInput;
        public InputField LevelInput;

        private OwnedCardInfo cardInfo;

        private CardData cardData;
        public void Start()
        {
        }

        public void run()
        {
            OwnedCardInfo cardInfo = new OwnedCardInfo();
            CardData cardData = new CardData();

            cardData.baseHP = 100			;
            cardData.baseAttack = 100;
            cardData.hpParameterPatternId = 0;
            cardData.attackParameterPatternId = 0;

            // long.Parse throws on empty, non-numeric or out-of-range input, so run stops before
            // text is written.
            long lv = long.Parse(LevelInput.text);

            long exp = ExperienceStorage.Instance.SafeGetDataByLevel(lv).totalExperience;
            long hp = cardData.GetHP(lv);
            long atk = cardData.GetAttack(lv);


            long exp1 = long.Parse(ExpInput.text);
            cardInfo.exp = exp1;
            // The level is read back from the experience just assigned, so this half checks the
            // experience-to-level direction against the first half.
            long lv1 = cardInfo.Level;
            long hp1 = cardData.GetHP(lv1);
            long atk1 = cardData.GetAttack(lv1);

            Debug.Log("lv " + lv + " GetMaxNextExperience " + ExperienceStorage.Instance.GetMaxNextExperience(lv,1));

            text.text = string.Concat("LvToExp=> ",
                $"Input Lv: {lv}, Exp: {exp}, HP: {hp}, ATK: {atk}", "\n",
                "ExpToLv=> ",
                $"Lv: {lv1},Input Exp: {exp1}, HP: {hp1}, ATK: {atk1}");

        }
    }
}
