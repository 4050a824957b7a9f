/*
 * Shows the combo count for the player and the enemy, and plays a combo sound effect for player
 * combos. Init must run first: it creates one text object per side from the scene factory, parents
 * it at its position and hides it. AddCombo and RemoveAll return animation blocks that reuse those
 * two objects when the blocks run. The component also exposes its combo sound list as a sound
 * owner and lets single cues be replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using UnityEngine;

namespace Belretec.Battle
{
    public class ComboEffect : MonoBehaviour, ICriWareSoundOwner
    {
        #region Public Properties

        /// <summary>
        /// Returns each SoundInfo in the list as an ISoundPlayable.
        /// </summary>
        public IEnumerable<ISoundPlayable> Sounds => this.comboSeList.Select<SoundInfo, ISoundPlayable>(s => s);

        #endregion Public Properties

        #region Private Fields

        [SerializeField]
        private Transform playerComboPosition;

        [SerializeField]
        private Transform enemyComboPosition;

        /// <summary>
        /// Combo numbers at or above this value switch the text to its high-count look.
        /// </summary>
        [SerializeField]
        private int highCountStart = 5;

        [SerializeField]
        private List<SoundInfo> comboSeList = new List<SoundInfo>();

        [SerializeField]
        private ManagedAudioSource managedAudio;

        private ComboEffectText playerText;
        private ComboEffectText enemyText;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Builds a new list in which every entry with the original's cue is replaced by a
        /// SoundInfo made from the replacement's fields. All other entries are kept in order.
        /// </summary>
        public void ReplaceSound(ISoundPlayable original, ISoundPlayable after)
        {
            comboSeList = comboSeList.Select(se =>
            {
                if (se.IsSameCue(original))
                {
                    return new SoundInfo(after.CueSheet, after.CueName, after.Type, after.StartOffset);
                }
                else
                {
                    return se;
                }
            }).ToList();
        }

        public void Init()
        {
            playerText = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.PlayerComboNumber();
            // When no position is set, the text stays where the factory placed it.
            if (playerComboPosition != null)
            {
                playerText.transform.SetParentOrigin(playerComboPosition);
            }
            playerText.transform.localScale = Vector3.one;
            playerText.gameObject.SetActive(false);

            enemyText = OneSceneSingletonMonoBehaviour<Factories>.Instance.factory.EnemyComboNumber();
            if (enemyComboPosition != null)
            {
                enemyText.transform.SetParentOrigin(enemyComboPosition);
            }
            enemyText.transform.localScale = Vector3.one;
            enemyText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Always reuses the one text object for the chosen side, and resets its animation so that
        /// a repeated combo starts the animation again.
        /// </summary>
        private ComboEffectText GetActiveText(bool isSelf, bool isHighCombo)
        {
            ComboEffectText activeText = isSelf ? playerText : enemyText;
            activeText.gameObject.SetActive(true);
            activeText.SetHighCount(isHighCombo);
            activeText.SetIsSelf(isSelf);
            activeText.ResetAnimation();
            return activeText;
        }

        /// <summary>
        /// The returned block does nothing until it is run. When run, it plays the sound (player
        /// only), shows the number, and hands the block's callback to the text's next animation
        /// event, so the block completes on that event.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock AddCombo(int comboNumber, bool isSelf) {
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                //コンボSE設定。存在しない場合最後に設定されているSEを出す
                if(isSelf)
                {
                    // Clamps the index to the last sound in the list. With three sounds, combo 1
                    // plays index 1 and combo 7 plays index 2. The list needs at least one entry.
                    var comboSeIndex = Mathf.Min(comboNumber, this.comboSeList.Count - 1);
                    this.managedAudio.Play(this.comboSeList[comboSeIndex]);
                }

                var effect = GetActiveText(isSelf, comboNumber >= highCountStart);
                effect.text.text = comboNumber.ToString();
                effect.animatorHelper.AddAnimationEventOneTimeListener(callback);
            });
        }

        /// <summary>
        /// Hides both texts when the block runs.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock RemoveAll()
        {
            return new AnimationBlockLibrary.SingleAnimation(() =>
            {
                this.playerText.gameObject.SetActive(false);
                this.enemyText.gameObject.SetActive(false);
            });
        }

        #endregion Public Methods
    }
}
