/*
 * Drives one formation cell. Init stores the FormationData and returns a parallel animation block.
 * One animation in the block loads the button sprite asynchronously. The other registers the tap
 * action and sets the description text. A click passes the stored FormationData to the registered
 * action, and SetSelected shows or hides the outer frame.
 */
using System;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI.Input.Single;
using AssetFileLoaders;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle.Formation
{
    /// <summary>
    /// 特撃選択画面 並びのセルをタップした時の処理
    /// </summary>
    public class FormationButton : EventResponder
    {
        [SerializeField] protected Image formationImage;

        [SerializeField] protected Image frameImage;

        [SerializeField] protected Text description;

        private FormationData formationData;

        /// <summary>
        /// タップ時アクション
        /// </summary>
        private event Action<FormationData> tapAction = GlobalEvent<FormationData>.EmptyEvent;

        protected override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Passes the formation recorded by the most recent Init. Before SetTapAction has run,
            // the handler is EmptyEvent or the action from an earlier Init.
            tapAction(formationData);
        }

        /// <summary>
        /// 並び画像をキャッシュから読み込む
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock Init(FormationData formation, Action<FormationData> action)
        {
            formationData = formation;
            var anim = new AnimationBlockLibrary.ParallelAnimationCollection();
            // This animation receives a completion callback, which LoadSprite invokes when the
            // asynchronous load returns.
            anim.Add(new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                LoadSprite(formation, callback);
            }));
            anim.Add(new AnimationBlockLibrary.SingleAnimation(() =>
            {
                SetTapAction(action);
                description.text = formation.explanation;
            }));

            return anim;
        }

        /// <summary>
        /// 並びを画像をキャッシュから読み込む
        /// </summary>
        private void LoadSprite(FormationData formation, Action callback)
        {
            StartCoroutine(
                AssetDownloadManager.Instance.LoadAsync<Sprite>(
                    formation.FormationButtonImageFullPath,
                    spriteOption =>
                    {
                        // Foreach runs only when the option holds a sprite, so an empty load
                        // result leaves the current image as it was.
                        spriteOption.Foreach(sprite =>
                        {
                            formationImage.sprite = sprite;
                        });
                        // The callback is invoked whether or not a sprite arrived, so a missing
                        // sprite does not hold back completion.
                        callback.SafeCall();
                    })
            );
        }

        /// <summary>
        /// 外枠を表示する
        /// </summary>
        public void SetSelected(bool isSelected)
        {
            frameImage.gameObject.SetActive(isSelected);
        }

        /// <summary>
        /// タップアクションの登録
        /// </summary>
        private void SetTapAction(Action<FormationData> action)
        {
            // A null action is replaced with EmptyEvent, so Init never stores null in tapAction.
            tapAction = action ?? GlobalEvent<FormationData>.EmptyEvent;
        }
    }
}
