/*
 * Drives show and hide through the base OpenCloseAnimatorOwner, adding sound effects and an
 * instant-transition flag. The animator bool ImmediateOpenId or ImmediateCloseId is set before the
 * base call, so the animator already sees it when the transition starts. Sounds play only on a
 * real change: show sounds when the switch is closed, hide sounds when it is open.
 */
using Belretec.Constants;
using Belretec.Common.Sounds.CriWare;

namespace Belretec.Common.UI.UICanvas
{
    public class CanvasSwitch : OpenCloseAnimatorOwner
    {
        // 即時的に表示状態にさせるステートのID
        public const string ImmediateOpenId = "ImmediateOpen";

        // 即時的に非表示状態にさせるステートのID
        public const string ImmediateCloseId = "ImmediateClose";

        /// <summary>
        /// 開始と終了表示が行われる時間未満にした間隔で開始表示を行わないようにするための処理
        /// </summary>
        private const float SoundBlockTimeSeconds = 0.25f;

        public override void Show(System.Action callback)
        {
            Show(false, callback);
        }

        public void Show(bool immediate, System.Action callback)
        {
            if (IsCloseState())
            {
                foreach (var se in ShowSEs)
                {
                    PlaySE(se);
                }
            }

            animator.SetBool(ImmediateOpenId, immediate);
            base.Show(callback);
        }

        public override void Hide(System.Action callback)
        {
            Hide(false, callback);
        }

        public void Hide(bool immediate, System.Action callback = null)
        {
            if (IsOpenState())
            {
                foreach (var se in HideSEs)
                {
                    PlaySE(se);
                }
            }

            animator.SetBool(ImmediateCloseId, immediate);
            base.Hide(callback);
        }

        protected virtual void PlaySE(ISoundPlayable se)
        {
            se.Play();
        }

        /// <summary>
        /// Each read builds a new array; by default showing plays the UI move sound and hiding is
        /// silent, and subclasses override these or PlaySE to change that.
        /// </summary>
        protected virtual ISoundPlayable[] ShowSEs { get { return new ISoundPlayable[] { SoundConst.MoveUISEPath }; } }
        protected virtual ISoundPlayable[] HideSEs { get { return new ISoundPlayable[] {}; } }
    }
}
