using System;
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI
{
    /// <summary>
    /// A window with a title, a message and OK and cancel buttons; a button without an action is
    /// hidden. Other content can be put on its paper.
    /// </summary>
    public class MessageWindow : MonoBehaviour
    {
        [SerializeField]
        private Text titleText;

        [SerializeField]
        private Text mainText;

        [SerializeField]
        private ButtonEventTrigger okButton;

        [SerializeField]
        private ButtonEventTrigger cancelButton;

        public RectTransform paperTransform;

        public void Init(string titleText, string mainText, Action okButtonAction, Action cancelButtonAction, Sprite okButtonSprite = null, Sprite cancelButtonSprite = null)
        {
            SetText(this.titleText, titleText);
            SetText(this.mainText, mainText);
            SetButton(okButton, okButtonAction, okButtonSprite);
            SetButton(cancelButton, cancelButtonAction, cancelButtonSprite);
        }

        /// <summary>
        /// Each further text gets a copy of the OK button that runs the action of the same index.
        /// </summary>
        public void Init(string titleText, string mainText, Action okButtonAction, Action cancelButtonAction, string[] buttonTexts, Action[] onButtonClicks)
        {
            Init(titleText, mainText, okButtonAction, cancelButtonAction);
            if (buttonTexts == null || onButtonClicks == null || okButton == null)
            {
                return;
            }
            for (var i = 0; i < buttonTexts.Length && i < onButtonClicks.Length; i++)
            {
                var button = Instantiate(okButton, okButton.transform.parent, false);
                SetText(button.GetComponentInChildren<Text>(), buttonTexts[i]);
                SetButton(button, onButtonClicks[i], null);
            }
        }

        private static void SetText(Text text, string value)
        {
            if (text != null)
            {
                text.text = value;
            }
        }

        private static void SetButton(ButtonEventTrigger button, Action action, Sprite sprite)
        {
            if (button == null)
            {
                return;
            }
            button.gameObject.SetActive(action != null);
            button.onClick.RemoveAllListeners();
            if (action != null)
            {
                button.onClick.AddListener(() => action());
            }
            if (sprite != null && button.image != null)
            {
                button.image.sprite = sprite;
            }
        }
    }
}
