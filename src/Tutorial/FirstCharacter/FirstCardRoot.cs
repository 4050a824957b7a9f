/*
 * Connects one tutorial card's position, builder and animator. Init stores the index and id and
 * builds the view. While the shared UI root exists, the card listens for selection changes and
 * animates according to its distance from the selected card.
 */
using Belretec.Common;
using UnityEngine;

namespace Belretec.Tutorial.FirstCharacter
{
    public class FirstCardRoot : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private FirstCardBuilder builder;

        const string StateFieldName = "State";
        const string StartFlagFieldName = "IsStarted";
        
        public long TutorialFirstCardId { get; private set; }
        public int Index { get; private set; }

        /// <summary>
        /// Delegated to the builder, so it stays false until the card image has loaded or the
        /// lookup has failed.
        /// </summary>
        public bool IsPrepared { get { return builder.IsPrepared; } }

        public void Init(int index, long tutorialFirstCardId)
        {
            this.Index = index;
            this.TutorialFirstCardId = tutorialFirstCardId;
            this.builder.Build(tutorialFirstCardId);
        }

        void Start()
        {
            if (FirstCharacterUIRoot.Instance != null)
            {
                // Subscribed here and removed in OnDestroy; both steps are skipped when no root
                // exists, so such a card gets no selection events.
                FirstCharacterUIRoot.Instance.SelectingIndex.Changing += OnSelectingCardIdChanging;
            }
        }

        void OnDestroy()
        {
            if (FirstCharacterUIRoot.Instance != null)
            {
                FirstCharacterUIRoot.Instance.SelectingIndex.Changing -= OnSelectingCardIdChanging;
            }
        }

        public void OnSelectingCardIdChanging(int index)
        {
            this.animator.SetBool(StartFlagFieldName, true);
            // State is the card's offset from the new selection: card 2 gets -1 when card 3 is
            // selected, and the selected card gets 0.
            this.animator.SetInteger(StateFieldName, Index - index);            
        }
    }
}
