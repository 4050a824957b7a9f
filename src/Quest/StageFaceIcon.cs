/*
 * Shows a card thumbnail in one of three frames (stage area, stage or boss), with an optional
 * animated selection marker and a secret cover. SetFrame picks the frame by CanvasGroup alpha and
 * records the type. SetChoice reads that recorded type, so call SetFrame first.
 */
using Belretec.Common.Storage;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityObject = UnityEngine.Object;

namespace Belretec.Quest
{
    [RequireComponent(typeof(RectTransform))]
    public class StageFaceIcon : MonoBehaviour
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Image secret;
        [SerializeField]
        private CanvasGroup frameForStageArea;
        [SerializeField]
        private CanvasGroup frameForStage;
        [SerializeField]
        private CanvasGroup frameForBoss;
        [SerializeField]
        private GameObject choiceObjectForStage;
        [SerializeField]
        private Animator choiceAnimatorForStage;
        [SerializeField]
        private GameObject choiceObjectForBoss;
        [SerializeField]
        private Animator choiceAnimatorForBoss;

        /// <summary>
        /// Holds the enum's default value until SetFrame is called.
        /// </summary>
        private StageFaceIconType frameType;

        public Sprite CardSprite { get { return icon.sprite; } }

        /// <summary>
        /// For each of the three known types exactly one frame gets alpha 1; any other value leaves
        /// the alphas as they were.
        /// </summary>
        public void SetFrame(StageFaceIconType type)
        {
            frameType = type;

            if (frameType == StageFaceIconType.ForStageArea)
            {
                frameForStageArea.alpha = 1f;
                frameForStage.alpha = 0f;
                frameForBoss.alpha = 0f;
            }
            else if (frameType == StageFaceIconType.ForStage)
            {
                frameForStageArea.alpha = 0f;
                frameForStage.alpha = 1f;
                frameForBoss.alpha = 0f;
            }
            else if (frameType == StageFaceIconType.ForBoss)
            {
                frameForStageArea.alpha = 0f;
                frameForStage.alpha = 0f;
                frameForBoss.alpha = 1f;
            }
        }

        /// <summary>
        /// The stage-area frame never shows a selection. The stage and boss frames show only their
        /// own marker and always turn the other one off.
        /// </summary>
        public void SetChoice(bool choice)
        {
            if (frameType == StageFaceIconType.ForStageArea)
            {
                SetChoiceStageEnabled(false);
                SetChoiceBossEnabled(false);
            }
            else if (frameType == StageFaceIconType.ForStage)
            {
                SetChoiceStageEnabled(choice);
                SetChoiceBossEnabled(false);
            }
            else if (frameType == StageFaceIconType.ForBoss)
            {
                SetChoiceStageEnabled(false);
                SetChoiceBossEnabled(choice);
            }
        }

        /// <summary>
        /// Animator and object are switched together, so a hidden marker's animator is also
        /// disabled.
        /// </summary>
        private void SetChoiceStageEnabled(bool enabled)
        {
            choiceAnimatorForStage.enabled = enabled;
            choiceObjectForStage.SetActive(enabled);
        }

        private void SetChoiceBossEnabled(bool enabled)
        {
            choiceAnimatorForBoss.enabled = enabled;
            choiceObjectForBoss.SetActive(enabled);
        }

        /// <summary>
        /// The colour is reset to white, so any earlier tint on the image is dropped.
        /// </summary>
        public void SetIcon(Sprite sprite)
        {
            icon.sprite = sprite;
            icon.color = Color.white;
        }

        /// <summary>
        /// Without a secret image this does nothing, and the icon stays as it was.
        /// </summary>
        public void SetSecret(bool isSecret)
        {
            if (secret != null)
            {
                secret.gameObject.SetActive(isSecret);

                icon.enabled = !isSecret;
            }
        }
    }
}
