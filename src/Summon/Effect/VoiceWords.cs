/*
 * Shows a line of voice text. SetVoiceWord writes it to the Text, and Show and Hide toggle this
 * object's active state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Summon.Effect
{
    public class VoiceWords : MonoBehaviour
    {
        [SerializeField]
        private Text wordsText;

        public void SetVoiceWord(string words)
        {
            wordsText.text = words;
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
