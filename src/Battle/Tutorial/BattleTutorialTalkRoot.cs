/*
 * Drives tutorial dialogue in sections. InitAsync reads the player's name and first captain from
 * the scene argument. It then sets up the talk manager with a converter that fills those names
 * into each line, and starts playback. Each Next call opens a section with a given page count, and
 * clicks step through its pages. After the last page, the window is hidden and the section
 * callback runs. graphicCast is enabled for each section and also acts as a gate, so clicks
 * between sections are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common.Storage;
using Belretec.Common.Talk;
using UnityEngine;
using Belretec.Common;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions;

namespace Belretec.Battle.Tutorial
{
    public class BattleTutorialTalkRoot : MonoBehaviour
    {
        /// <summary>
        /// Placeholders that ConvertScenario replaces in every scenario line.
        /// </summary>
        private const string FirstCaptainTag = "{firstCaptain}";
        private const string UserNameTag = "{username}";

        [SerializeField] private CardTalkManager cardTalkManager;
        [SerializeField] private BattleTutorialTalkUI battleTutorialTalkUI;
        [SerializeField] private GraphicCast graphicCast;

        /// <summary>
        /// Pages left in the current section; OnClickWhenCardTalking counts it down.
        /// </summary>
        private int currentSectionPageCount;
        private System.Action onSectionFinish;
        private bool needHideWindowOnFinish;

        /// <summary>
        /// Default names, kept when the scene argument or card data is not available.
        /// </summary>
        private string   firstCaptainName = "選んだ武将";
        private string   userName         = "あなた様";

        
        private bool      isFinishedAll;
        private bool      isStarted;

        /// <summary>
        /// Starts a section of pageCount pages. The first call plays the talk and later calls
        /// advance it. Once all script has finished, the callback runs at once and no page is
        /// shown.
        /// </summary>
        public void Next(int pageCount, System.Action onSectionFinish, bool needHideWindowOnFinish = true)
        {
            if (isFinishedAll) {
                Debug.LogWarning("all script ended but called next");
                onSectionFinish.SafeCall();
                return;
            }
            this.currentSectionPageCount = pageCount;
            this.onSectionFinish         = onSectionFinish;
            this.needHideWindowOnFinish  = needHideWindowOnFinish;
            
            graphicCast.enabled = true;
            
            if (this.isStarted) {
                cardTalkManager.Next();
            } else {
                cardTalkManager.Play();
                this.isStarted = true;
            }

            if (battleTutorialTalkUI.IsHidden) {
                battleTutorialTalkUI.Show();
            }
        }

        public IEnumerator InitAsync(Common.Enum.Scenario scenario)
        {
            CardTalkParameter parameter = new CardTalkParameter
            {
                onFinishAll             = OnFinishAll,
                doPlayAuto              = false,
                stayDurationWhenNoAudio = 0.5f,
                moveDuration            = 0f,
            };
            InitConvertSettings();
            // ConvertScenario is passed in as the converter, so InitConvertSettings must set the
            // names before this call.
            yield return StartCoroutine(cardTalkManager.InitAsync(scenario, parameter, ConvertScenario));
            cardTalkManager.Play();
        }

        private void InitConvertSettings()
        {
            var argOption = SceneTransitionManager.Instance.GetCurrentSceneArg<BattleSceneArgumentTutorial>();
            if (argOption.IsEmpty) {
                Debug.LogError($"cannot get {nameof(BattleSceneArgumentTutorial)}");
                return;
            }
            this.userName = argOption.Value.selfName;
            var data = TutorialFirstCardStorage.Instance.GetDataByFirstCaptain(argOption.Value.firstCaptain);
            // Goes from the card id to its hero data to its main name. If any step is empty, the
            // current name is kept.
            this.firstCaptainName = CardStorage.Instance.GetDataById(data.cardId).FlatMap(a => a.HeroData).Map(a => a.mainName)
                                               .GetOrElse(this.firstCaptainName);
        }
        
        private ScenarioWordsData ConvertScenario(ScenarioWordsData data)
        {
            // Works on the result of Copy, so the tags are replaced there and not in the data
            // passed in.
            var res = data.Copy();
            res.words = res.words.Replace(FirstCaptainTag, firstCaptainName);
            res.words = res.words.Replace(UserNameTag, userName);
            return res;
        }
        public void OnClickWhenCardTalking()
        {
            // Clicks are ignored between sections and while a line is still playing.
            if (!graphicCast.enabled) return;
            if (cardTalkManager.IsPlaying) return;
            
            if (isFinishedAll) {
                if (needHideWindowOnFinish) battleTutorialTalkUI.Close();
            } else {
                // Example: Next(3, ...) shows page one. The first two clicks advance to pages two
                // and three, and the third click ends the section.
                currentSectionPageCount--;
                if (currentSectionPageCount > 0) {
                    cardTalkManager.Next();
                    return;
                }
                if (needHideWindowOnFinish) battleTutorialTalkUI.Hide();
            }
            graphicCast.enabled = false;
            onSectionFinish.SafeCall();
        }

        private void OnFinishAll()
        {
            isFinishedAll = true;
        }
    }
}
