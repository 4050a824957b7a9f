/*
 * Drives the two character portraits of a talk window. Init stores sizes and durations. A
 * coroutine then builds one Speaker per distinct card id in the scenes, polls each frame until
 * none is still loading, creates the two portraits under this object, and only then invokes the
 * caller's callback. Setup and Move read both lists, so they belong after that callback. Move
 * compares the previous and next scene to choose among instant placement, sliding out, sliding in,
 * slide-out-then-in for a new speaker, swapping front and back, or a resize in place.
 * MoveDestination turns a state and a front flag into a local offset inside this rect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;

using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.Talk
{
    public class CardTalkPortraitManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject CardTalkPortraitPrefab = null;

        /// <summary>
        /// Filled once by CreatePortraitList: index 0 is initialized with Init(true) and index 1
        /// with Init(false). The resize-only branches of Move act on index 0 alone.
        /// </summary>
        private List<CardTalkPortrait> portraitList;
        /// <summary>
        /// Holds one Speaker per distinct card id, shared by every scene with that id; GetSpeaker
        /// searches it linearly.
        /// </summary>
        private List<Speaker> speakerList;
 
        /// <summary>
        /// Copied from Init. The two sizes are the square edge of a portrait, and the mini size is
        /// used only while both characters talk; the two durations time moves and slides.
        /// </summary>
        private float portraitSize;
        private float portraitSizeMini;
        private float moveDuration;
        private float slideDuration;

        /// <summary>
        /// The lists are created here, so the empty check in CreatePortraitList and the loops in
        /// Setup and Move never meet a null list.
        /// </summary>
        private void Awake()
        {
            this.portraitList = new List<CardTalkPortrait>();
            this.speakerList = new List<Speaker>();
        }

        public void Init(Dictionary<long, ScenarioWordsData> scenes, float portraitSize, float portraitSizeMini, float moveDuration, float slideDuration, Action onInitialized)
        {
            this.portraitSize = portraitSize;
            this.portraitSizeMini = portraitSizeMini;
            this.moveDuration = moveDuration;
            this.slideDuration = slideDuration;

            // Portraits are created only after every speaker has loaded, and the caller is told
            // only after the portraits exist.
            this.StartCoroutine(this.CreateSpeakerList(scenes, () =>
			{
                this.CreatePortraitList();
                onInitialized.SafeCall();
            }));
        }

        private IEnumerator CreateSpeakerList(Dictionary<long, ScenarioWordsData> scenes, Action onCreated)
		{
            // Clearing lets a repeated Init rebuild speakers from the new scenes, while the
            // portraits from the first call are kept.
            this.speakerList.Clear(); 
            foreach (var key in scenes.Keys)
			{
                var sceneData = scenes[key];
                // A card id met again is skipped, so its Load is started only once however many
                // scenes use it.
                if (this.GetSpeaker(sceneData.cardId) == null)
				{
                    var speaker = new Speaker(sceneData.cardId);
                    speaker.Load(this);
                    this.speakerList.Add(speaker);
                }
			} 

            bool isFinished;
            do
			{
                // The yield comes before the check, so the callback never runs in the same frame
                // as Init. With no scenes, TrueForAll on the empty list is true and the loop ends
                // after one frame.
                yield return null;
                isFinished = this.speakerList.TrueForAll(speaker => !speaker.IsLoading);
            }
            while (!isFinished);

            onCreated.SafeCall();
        }

        private Speaker GetSpeaker(long cardId)
		{
            for (int i = 0; i < this.speakerList.Count; ++i)
			{
                var speaker = this.speakerList[i];
                if (speaker.IsSame(cardId))
                {
                    return speaker;
                }
            }
            // Null when no speaker in the list has the given card id.
            return null;
		} 

        private void CreatePortraitList()
        {
            // A second Init must not add more portraits, because Setup and Move act on every entry
            // of this list.
            if (!this.portraitList.Empty())
            {
                return;
            }

            var portrait1 = this.CreatePortrait(this.portraitSize);
            portrait1.Init(true);
            this.portraitList.Add(portrait1);

            var portrait2 = this.CreatePortrait(this.portraitSize);
            portrait2.Init(false);
            this.portraitList.Add(portrait2);
        }

        private CardTalkPortrait CreatePortrait(float size)
        {
            // Each portrait becomes a child of this object and is made square, size by size, about
            // its current anchors.
            var portrait = PrefabInstantiater.Create<CardTalkPortrait>(this.CardTalkPortraitPrefab, this.transform);

            var rectTranform = portrait.gameObject.transform as RectTransform;
            rectTranform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
            rectTranform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);

            return portrait;
        }

        /// <summary>
        /// Snaps both portraits to their places for one scene with no regard to a previous scene;
        /// the talk window calls it for the first scene at start-up.
        /// </summary>
        public void Setup(ScenarioWordsData scene)
        {
            var speaker = this.GetSpeaker(scene.cardId);

            for (int i = 0; i < this.portraitList.Count; i++)
            {
                var portrait = this.portraitList[i];

                // A portrait is front when its hero flag matches whether the hero is talking: with
                // the hero talking the hero portrait is front and the other is back, otherwise the
                // reverse.
                bool isFront = (!portrait.IsHero && !scene.PortraitState.IsHeroTalking()) || (portrait.IsHero && scene.PortraitState.IsHeroTalking());
                var destination = this.MoveDestination(speaker, scene.TalkAreaType, scene.PortraitState, isFront);

                float size = this.MovedPortraitSize(scene.PortraitState);

                portrait.Move(destination, size, this.moveDuration, isFront, true);
                portrait.Build(speaker, scene.TalkAreaType, scene.PortraitState);
            }
        }

        public void SetShadow(bool isOn)
		{
            for (int i = 0; i < this.portraitList.Count; i++)
			{
                this.portraitList[i].SetShadow(isOn);
            }
        }

        /// <summary>
        /// Branches are tried in order, so each case is reached only when the earlier ones fail: no
        /// previous scene or immediate, then hiding, appearing, staying hidden, a change of card
        /// id, a captain changing state, and last a resize in place. Where both portraits animate,
        /// callback is handed only to the one judged front (or to index 0), so the other's end does
        /// not trigger it.
        /// </summary>
        public void Move(ScenarioWordsData prevScene, ScenarioWordsData nextScene, bool immediate, Action callback)
        {
            // Without a next scene nothing moves, but the callback still runs so the caller's
            // chain goes on.
            if (nextScene == null)
            {
                Debug.Log("Unexpected Case!"); // ログに出力
                callback.SafeCall();
                return;
            }

            Speaker nextSpeaker = this.GetSpeaker(nextScene.cardId);

            float nextSize = this.MovedPortraitSize(nextScene.PortraitState);

            if (prevScene == null || immediate)
            { 
                // With no previous scene to animate from, both portraits are rebuilt for the next
                // scene and moved straight to their destinations.
                for (int i = 0; i < this.portraitList.Count; i++)
                {
                    var portrait = this.portraitList[i];
                    var size = this.MovedPortraitSize(nextScene.PortraitState);
                    portrait.Build(this.GetSpeaker(nextScene.cardId), nextScene.TalkAreaType, nextScene.PortraitState);

                    var isFront = (!portrait.IsHero && !nextScene.PortraitState.IsHeroTalking()) || (portrait.IsHero && nextScene.PortraitState.IsHeroTalking());
                    var destination = this.MoveDestination(nextSpeaker, nextScene.TalkAreaType, nextScene.PortraitState, isFront);
                    portrait.Move(destination, nextSize, this.moveDuration, isFront, true, isFront ? callback : null);
                }
            }
            else if (!prevScene.PortraitState.IsHiding() && nextScene.PortraitState.IsHiding()) // ★立ち絵の消失
            {
                // Both portraits slide out from where they stand, at the previous scene's size.
                // After each slide, the portrait that is front for the next scene runs the
                // callback.
                for (int i = 0; i < this.portraitList.Count; ++i)
				{
                    var portrait = this.portraitList[i];
                    var size = this.MovedPortraitSize(prevScene.PortraitState);
                    portrait.SlideOut(portrait.transform.localPosition, size, this.slideDuration, false, false, () =>
                    {
                        bool isFront = (!portrait.IsHero && !nextScene.PortraitState.IsHeroTalking()) || (portrait.IsHero && nextScene.PortraitState.IsHeroTalking());
                        if (isFront)
						{
                            callback.SafeCall();
                        }
                    });
                }
            }
            else if (prevScene.PortraitState.IsHiding() && !nextScene.PortraitState.IsHiding()) // ★立ち絵の出現
            {
                for (int i = 0; i < this.portraitList.Count; ++i)
                {
                    // Each portrait is built before sliding in, so it enters already showing the
                    // next speaker.
                    var portrait = this.portraitList[i];
                    var size = this.MovedPortraitSize(nextScene.PortraitState);

                    var isFront = (!portrait.IsHero && !nextScene.PortraitState.IsHeroTalking()) || (portrait.IsHero && nextScene.PortraitState.IsHeroTalking());
                    var destination = this.MoveDestination(nextSpeaker, nextScene.TalkAreaType, nextScene.PortraitState, isFront);

                    portrait.Build(this.GetSpeaker(nextScene.cardId), nextScene.TalkAreaType, nextScene.PortraitState);
                    portrait.SlideIn(destination, size, this.slideDuration, isFront, false, isFront ? callback : null);
                }
            }
            else if (prevScene.PortraitState.IsHiding() && nextScene.PortraitState.IsHiding())
            {
                // Hidden in both scenes: portrait 0 resizes in place over moveDuration only to
                // deliver the callback after that time.
                var portrait = this.portraitList[0];
                portrait.Move(portrait.transform.localPosition, nextSize, this.moveDuration, false, false, callback);
            }
            else if (prevScene.cardId != nextScene.cardId)
            {
                // For a different speaker, each portrait slides out at the old size; in its
                // slide-out callback it is rebuilt and slides in to its new place at the next
                // size.
                for (int i = 0; i < this.portraitList.Count; ++i)
                {
                    var portrait = this.portraitList[i];
                    var size = this.MovedPortraitSize(prevScene.PortraitState);
                    portrait.SlideOut(portrait.transform.localPosition, size, this.slideDuration, false, false, () =>
                    {
                        portrait.Build(this.GetSpeaker(nextScene.cardId), nextScene.TalkAreaType, nextScene.PortraitState);

                        bool isFront = (!portrait.IsHero && !nextScene.PortraitState.IsHeroTalking()) || (portrait.IsHero && nextScene.PortraitState.IsHeroTalking());
                        var destination = this.MoveDestination(nextSpeaker, nextScene.TalkAreaType, nextScene.PortraitState, isFront);

                        portrait.SlideIn(destination, nextSize, this.slideDuration, isFront, false, isFront ? callback : null);
                    });
                }
            }
            else if (nextSpeaker.isCaptain && prevScene.PortraitState != nextScene.PortraitState)
			{
                // A captain changing state swaps places. A portrait whose local y is at or below
                // zero counts as front, since MoveDestination puts front portraits at negative y.
                // Going to a state other than BothTalking, the front one moves to the back place
                // and the back one to the front; going into BothTalking, each keeps its side at
                // the mini size and neither is passed as front. Only index 0 carries the callback.
                for (int i = 0; i < this.portraitList.Count; i++)
                {
                    var portrait = this.portraitList[i];
                    bool isFrontOld = portrait.transform.localPosition.y <= 0;
                    bool isFrontNew = nextScene.PortraitState != PortraitState.BothTalking && !isFrontOld;
                    var destination = this.MoveDestination(nextSpeaker, nextScene.TalkAreaType, nextScene.PortraitState, nextScene.PortraitState == PortraitState.BothTalking ? isFrontOld : !isFrontOld);
                    portrait.Move(destination, nextSize, this.moveDuration, isFrontNew, false, i == 0 ? callback : null);
                }
            }
            else
            {
                // Same speaker with nothing to reposition: portrait 0 only resizes in place, which
                // also delays the callback by moveDuration.
                var portrait = this.portraitList[0];
                portrait.Move(portrait.transform.localPosition, nextSize, this.moveDuration, false, false, callback);
            }
        }

        /// <summary>
        /// Non-captain speakers, and the states None, NoneButTalking and HeroOnly, stay at zero.
        /// Otherwise a front portrait goes toward +x and -y and a back one toward -x and +y, inset
        /// by half its own size so that it fits inside a square whose edge is the smaller side of
        /// this rect.
        /// </summary>
        private Vector3 MoveDestination(Speaker speaker, TalkAreaType type, PortraitState state, bool isFront) // ★動く場合
        {
            if (!speaker.isCaptain)
            {
                return Vector3.zero;
            }

            switch (state)
			{
                case PortraitState.None: 
                case PortraitState.NoneButTalking:
                case PortraitState.HeroOnly:
                    return Vector3.zero;
            }

            var rectTransform = this.gameObject.transform as RectTransform;
            var min = Math.Min(rectTransform.rect.width, rectTransform.rect.height);
            var movedSize = this.MovedPortraitSize(state);

            // Example: a 400 by 300 rect gives min 300. With a mini size of 120, a front portrait
            // gets x 150 - 60 = 90 and y -90, and a back one gets x -90 and y 90. The Enemy area
            // mirrors x, so front becomes -90.
            var x = ((isFront ? min / 2 - movedSize / 2 : - min / 2 + movedSize / 2)) * (type == TalkAreaType.Enemy ? -1 : 1);
            var y = isFront ? -min / 2 + movedSize / 2 : min / 2 - movedSize / 2;

            return new Vector3(x, y, 0);
        }

        private float MovedPortraitSize(PortraitState state)
        {
            // Portraits shrink to the mini size only while both characters talk.
            return state == PortraitState.BothTalking ? this.portraitSizeMini : this.portraitSize;
        }
    }
}
