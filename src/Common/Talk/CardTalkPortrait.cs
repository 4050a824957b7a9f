/*
 * Drives one speaker portrait in a talk window. Build chooses its sprites and visibility from a
 * Speaker, an area type and a PortraitState, and Move, SlideIn and SlideOut place, resize and fade
 * it. Each of those either snaps to the target and calls onFinish at once, or records start and
 * end values through StartMove. Update then steps the tween every frame along an AnimationCurve
 * until the duration passes, snaps to the end values and invokes the stored callback. Sizes are
 * applied to both axes, so the portrait stays square.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.Enum;
using Belretec.Constants;


namespace Belretec.Common.Talk
{
    [RequireComponent(typeof(CanvasGroup))]

    public class CardTalkPortrait : MonoBehaviour
    {
        /// <summary>
        /// Vertical distance, in local units, that SlideIn rises from and SlideOut sinks to.
        /// </summary>
        const float SlideSize = 50.0f;

        [SerializeField]
        Image cardImage;

        [SerializeField]
        UnityEngine.UI.Image heroShadowImage;

        [SerializeField]
        UnityEngine.Sprite friendHeroShadowSprite;

        [SerializeField]
        UnityEngine.Sprite enemyHeroShadowSprite;

        [SerializeField]
        UnityEngine.UI.Image frameImage;

        [SerializeField]
        UnityEngine.Sprite friendFrameSprite;

        [SerializeField]
        UnityEngine.Sprite enemyFrameSprite;

        [SerializeField]
        Image shadowImage;

        [SerializeField]
        CanvasGroup canvasGroup;

        [SerializeField]
        AnimationCurve swapAnimationCurve;

        [SerializeField]
        AnimationCurve slideAnimatinCurve;

        /// <summary>
        /// Tween state written by StartMove and read by UpdateMove. A new move overwrites it, and
        /// the earlier onFinish is then never called.
        /// </summary>
        bool isMoving = false;
        Action moveCallback;

        AnimationCurve moveCurve;
        float moveStartTime;
        Vector3 moveStartPosition;
        Vector3 moveEndPosition;
        float moveStartSize;
        float moveEndSize;
        float moveStartAlpha;
        float moveEndAlpha;
        /// <summary>
        /// Replaced by the duration passed to each StartMove; this initial value is never read
        /// before that happens.
        /// </summary>
        float moveDuration = 0.3f;

        public bool IsFront
        {
            // The last sibling draws on top of its UI siblings, which is why the move methods call
            // SetAsLastSibling to bring a portrait forward.
            get { return transform.GetSiblingIndex() == transform.parent.childCount - 1; }
        }

        /// <summary>
        /// Set by Init; Build uses it to choose between the speaker's hero and student thumbnails.
        /// </summary>
        public bool IsHero { get; private set; }

        public void Init(bool isHeroPortrait)
        {
            IsHero = isHeroPortrait;
        }

        public void Build(Speaker speaker, TalkAreaType type, PortraitState state)
        {
            // A null speaker leaves the portrait exactly as it was.
            if (speaker == null)
            {
                return;
            }

            // The shadow overlay is reset on every build; SetShadow turns it back on.
            shadowImage.enabled = false;
            switch (state)
            {
                case PortraitState.StudentTalking:
                case PortraitState.HeroTaking:
                case PortraitState.BothTalking:
                    {
                        canvasGroup.alpha = 1.0f;
                        // The non-hero portrait shows the student thumbnail, which for non-captain
                        // speakers is the same sprite as the hero one.
                        cardImage.sprite = !IsHero ? speaker.StudentThumbnail : speaker.HeroThumbnail;
                        frameImage.sprite = (type == TalkAreaType.Enemy) ? enemyFrameSprite : friendFrameSprite;

                        // The hero shadow appears only on the hero portrait of a captain speaker.
                        bool shouldShow = (speaker.isCaptain && IsHero);

                        heroShadowImage.enabled = shouldShow;
                        heroShadowImage.sprite = (type == TalkAreaType.Enemy) ? enemyHeroShadowSprite : friendHeroShadowSprite;

                        break;
                    }
                case PortraitState.HeroOnly:
                    {
                        canvasGroup.alpha = 1.0f;
                        cardImage.sprite = speaker.HeroThumbnail;
                        frameImage.sprite = (type == TalkAreaType.Enemy) ? enemyFrameSprite : friendFrameSprite;

                        heroShadowImage.enabled = false;

                        break;
                    }
                case PortraitState.None:
                case PortraitState.NoneButTalking:
                    {
                        // The None states hide the portrait by alpha only; the sprites keep their
                        // previous values.
                        canvasGroup.alpha = 0.0f;
                        break;
                    }
            }

            // A missing sprite, for example a thumbnail that has not loaded yet, hides the
            // portrait whatever the state.
            if (cardImage.sprite == null)
            {
                canvasGroup.alpha = 0.0f;
                return;
            }
        }

        public void SetShadow(bool show)
        {
            shadowImage.enabled = show;
        }

        public void Move(
            Vector3 dest,
            float size,
            float moveDuration,
            bool goFront,
            bool immediate,
            Action onFinish = null)
        {
            if (goFront)
            {
                transform.SetAsLastSibling();
            }
            if (immediate)
            {
                transform.localPosition = dest;
                var rt = transform as RectTransform;
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
                onFinish.SafeCall();
                return;
            }
            // Passes the current alpha as the end alpha, so Move changes position and size without
            // fading.
            StartMove(dest, size, canvasGroup.alpha, moveDuration, swapAnimationCurve, onFinish);
        }

        public void SlideOut(
            Vector3 pos,
            float size,
            float moveDuration,
            bool goFront,
            bool immediate,
            Action onFinish = null)
        {
            if (goFront)
            {
                transform.SetAsLastSibling();
            }
            var pos0 = pos;
            // Example: pos (0, 100, 0) makes the portrait end at (0, 50, 0) while fading to alpha
            // 0.
            var pos1 = new Vector3(pos.x, pos.y - CardTalkPortrait.SlideSize, pos.z);
            if (immediate)
            {
                transform.localPosition = pos1;

                var rt = transform as RectTransform;
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);

                canvasGroup.alpha = 0.0f;
                onFinish.SafeCall();
                return;
            }

            // Starts from pos itself, so any earlier offset is discarded before sliding.
            transform.localPosition = pos0;
            StartMove(pos1, size, 0.0f, moveDuration, slideAnimatinCurve, onFinish);
        }

        public void SlideIn(
            Vector3 pos,
            float size,
            float moveDuration,
            bool goFront,
            bool immediate,
            Action onFinish = null)
        {
            if (goFront)
            {
                transform.SetAsLastSibling();
            }
            var pos0 = new Vector3(pos.x, pos.y - CardTalkPortrait.SlideSize, pos.z);
            var pos1 = pos;
            // Fades in only when a sprite is set; with no sprite the portrait slides in invisible.
            var alpha = cardImage.sprite != null ? 1.0f : 0.0f;
            if (immediate)
            {
                transform.localPosition = pos1;

                var rt = transform as RectTransform;
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);

                canvasGroup.alpha = alpha;
                onFinish.SafeCall();
                return;
            }

            // Example: pos (0, 100, 0) starts the rise at (0, 50, 0).
            transform.localPosition = pos0;
            StartMove(pos1, size, alpha, moveDuration, slideAnimatinCurve, onFinish);
        }


        void StartMove(
            Vector3 dest,
            float size,
            float alpha,
            float duration,
            AnimationCurve curve,
            Action onFinish)
        {
            isMoving = true;
            moveCallback = onFinish;
            moveCurve = curve;
            moveStartTime = Time.time;
            moveDuration = duration;
            moveStartPosition = transform.localPosition;
            moveEndPosition = dest;
            // The start size is read from the width only, since portraits are kept square.
            moveStartSize = (transform as RectTransform).sizeDelta.x;
            moveEndSize = size;
            moveStartAlpha = canvasGroup.alpha;
            moveEndAlpha = alpha;
        }

        void UpdateMove()
        {
            if (!isMoving)
            {
                return;
            }
            var rt = transform as RectTransform;
            var t = Time.time - moveStartTime;
            // A zero duration snaps to the end on the first Update after StartMove.
            if (t >= moveDuration)
            {
                isMoving = false;
                transform.localPosition = moveEndPosition;
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, moveEndSize);
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, moveEndSize);
                canvasGroup.alpha = Mathf.Clamp01(moveEndAlpha);
                // Runs after all end values are applied and isMoving is cleared, so the callback
                // may start another move.
                moveCallback.SafeCall();
                return;
            }

            // Example: duration 0.3 and t 0.15 give rate 0.5, which the curve maps to v. A curve
            // that overshoots 1 moves past the target, while alpha is clamped to 0..1.
            var rate = t / moveDuration;
            var v = moveCurve.Evaluate(rate);

            var advancement = moveEndPosition - moveStartPosition;

            // z is forced to 0 during the tween, while the final snap uses the end position's own
            // z.
            transform.localPosition = new Vector3(
                moveStartPosition.x + advancement.x * v,
                moveStartPosition.y + advancement.y * v,
                0.0f);

            // Size uses the same curve value as position, so both reach their targets together.
            var s = moveStartSize + (moveEndSize - moveStartSize) * v;

            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, s);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, s);

            canvasGroup.alpha = Mathf.Clamp01(moveStartAlpha + (moveEndAlpha - moveStartAlpha) * v);
        }

        void Update()
        {
            UpdateMove();
        }
    }
}
