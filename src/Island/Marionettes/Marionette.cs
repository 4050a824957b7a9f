/*
 * Drives one character on the island as a queue of behavior components. Each MarionetteChild is
 * added to the same GameObject, waits in a queue, becomes current, and is updated every
 * LateUpdateMarionette until it reports completion; it is then finished, destroyed and replaced by
 * the next. Body, voice, positions, pose and the other parts are plain objects created in Init and
 * exposed to children through the explicit IMarionetteAccessor interface. Nothing runs until both
 * body and voice report loaded, and when the queue runs dry an idling child is queued so a child
 * is always current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belretec.CharacterBody;
using Belretec.Common;
using static Belretec.Common.AnimatorHelper;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Elrezo;
using UnityEngine;
using Time = UnityEngine.Time;

namespace Belretec.Island.Marionettes
{
    /// <summary>
    /// マリオネットの本体。
    /// </summary>
    public class Marionette : MonoBehaviour, IMarionetteAccessor
    {
        /// <summary>
        /// すべてのロードが完了したかどうか
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Pending children in execution order; they are components on this GameObject whose Init
        /// has not been called yet.
        /// </summary>
        private readonly Queue<MarionetteChild> childrenQueue = new Queue<MarionetteChild>();
        private MarionetteChild currentChild;
        /// <summary>
        /// Real time at which the current child became current; the base for
        /// ChildElapsedTimeSeconds.
        /// </summary>
        private float childStartTimeSeconds;

        // ResistEventReceiverで登録したイベントは、
        // UnResistEventReceiverするときのためにActionで管理する必要がある。
        // UnResistsしないとリークする。
        // RemoveEventReceiverにイベントの削除を処理を入れる。
        private Action RemoveEventReceiver;

        private MarionetteBody body;
        private MarionetteVoice voice;
        private MarionetteVirtualPosition virtualPosition;
        private MarionetteRealPosition realPosition;
        private MarionettePose pose;
        private MarionetteAngle angle;
        private MarionetteVariables variables;
        private MarionetteParameters parameters;

        public MarionetteInterrupterInvisibleState InterrupterInvisibleState { get; private set; }
        public MarionetteInterrupterInvisibleStateDirect InterrupterInvisibleStateDirect { get; private set; }
        public MarionetteInterrupterFalling InterrupterFalling { get; private set; }
        public MarionetteInterrupterLiftingTile InterrupterLiftingTile { get; private set; }
        public MarionetteInterrupterTappingSelf InterrupterTappingSelf { get; private set; }

        // IMarionetteAccessor
        #region accessors

        MarionetteChild IMarionetteAccessor.CurrentChild
        {
            get
            {
                return currentChild;
            }
        }

        TChild IMarionetteAccessor.EnqueueChild<TChild>(Action<TChild> setParameterFunction)
        {
            return EnqueueChild<TChild>(setParameterFunction);
        }

        /// <summary>
        /// Destroys every queued child without finishing it, then asks the current child to finish
        /// immediately; currentChild itself is left set here.
        /// </summary>
        void IMarionetteAccessor.ClearQueue()
        {
            while(childrenQueue.Count > 0) {
                var child = childrenQueue.Dequeue();
                GameObject.Destroy(child);
            }
            
            if (currentChild != null)
            {
                currentChild.FinishImmediate();
            }
        }

        MarionetteBody IMarionetteAccessor.Body
        {
            get
            {
                return body;
            }
        }

        MarionetteVoice IMarionetteAccessor.Voice
        {
            get
            {
                return voice;
            }
        }

        MarionetteVirtualPosition IMarionetteAccessor.VirtualPosition
        {
            get
            {
                return virtualPosition;
            }
        }

        MarionetteRealPosition IMarionetteAccessor.RealPosition
        {
            get
            {
                return realPosition;
            }
        }

        MarionettePose IMarionetteAccessor.Pose
        {
            get
            {
                return pose;
            }
        }

        MarionetteAngle IMarionetteAccessor.Angle
        {
            get
            {
                return angle;
            }
        }

        MarionetteVariables IMarionetteAccessor.Variables
        {
            get
            {
                return variables;
            }
        }

        MarionetteParameters IMarionetteAccessor.Parameters
        {
            get
            {
                return parameters;
            }
        }
        #endregion

        public bool IsLoaded
        {
            get
            {
                return isLoaded;
            }
        }

        /// <summary>
		/// MarionetteのID
		/// </summary>
		/// <value>The marionette identifier.</value>
		public long MarionetteId { get; private set; }

        public long CardId { get; private set; }

        /// <summary>
        /// 現在のチャイルドが始まってから経過した時間
        /// </summary>
        /// <value>The child elapsed time seconds.</value>
        public float ChildElapsedTimeSeconds
        {
            // Uses realtimeSinceStartup, so the value ignores Time.timeScale and keeps counting
            // while the game is paused.
            get
            {
                return Time.realtimeSinceStartup - childStartTimeSeconds;
            }
        }

        /// <summary>
		/// CardIdのカードに設定された態度を返す
		/// </summary>
		/// <returns>The demeanor.</returns>
		/// <param name="demeanor">Demeanor.</param>
		public int GetDemeanor(Belretec.Card.Demeanor demeanor)
        {
            return Belretec.Card.DemeanorUtility.GetAction(this.CardId, demeanor);
        }

        /// <summary>
        /// Gate for LateUpdateMarionette; it differs from isLoaded, which tracks only the body.
        /// </summary>
        private bool IsInited
        {
            get {
                return body.IsLoaded && voice.IsLoaded;
            }
        }

        /// <summary>
        /// マリオネットを読み込んでインスタンス化します
        /// </summary>
        /// <returns>The marionette.</returns>
        /// <param name="cardId">Card identifier.</param>
        /// <param name="marionetteId">Marionette identifier.</param>
        public static Marionette LoadMarionette(
            long cardId, long marionetteId)
        {
            // Created at the invisible position so nothing shows before the body loads.
            var gameObject = new GameObject();
            gameObject.name = "Marionette {0} - cardId={1}".Fmt(marionetteId, cardId);
            gameObject.transform.position = IslandConstants.InvisiblePosition;
            var component = gameObject.AddComponent<Marionette>();
            component.Init(cardId, marionetteId);
            return component;
        }

		/// <summary>
		/// 生成したインスタンスを初期化する
		/// </summary>
		/// <param name="cardId">Card identifier.</param>
		/// <param name="marionetteId">Marionette identifier.</param>
		public void Init(long cardId, long marionetteId)
        {
            // Passing false keeps local values, so the invisible position becomes a local offset
            // under the director.
            transform.SetParent(
                MarionetteDirector.Instance.transform, false);
            CardId = cardId;
            MarionetteId = marionetteId;
            // Parts must exist before the early return below, since OnDestroy, IsInited and the
            // accessors read them.
            InitParts();
            var card_option = CardStorage.Instance.GetDataById(cardId);
            // With no card data the body is never loaded, so isLoaded stays false and IsInited
            // never becomes true.
            if (card_option.IsEmpty) {
                return;
            }
            var card_data = card_option.Get();
            // Once the body has loaded, an invisible child that may enter immediately is queued as
            // the first behavior. Only then is the body instantiated and isLoaded set.
            StartCoroutine(body.LoadCaptainUnitBody(cardId, card_data.weaponId, () => {
                EnqueueChild<MarionetteChildInvisible>(
                    (child) => { child.canEnterImmediately = true; });
                body.InstantiateBody();
                isLoaded = true;
            }));
            // Voice loading starts on the next frame; IsInited also waits for it.
            CoroutineRunner.Instance.SafeDoOnNextFrame(voice.LoadCaptainVoice(cardId), null);
        }

        /// <summary>
        /// アップデート
        /// </summary>
        public void LateUpdateMarionette() {
			
            if(!IsInited) {
                return;
            }
            // Makes sure a child is current before it is updated.
            DequeueChild();
			
            if(currentChild != null) {
                // A true result means the child is done, and the next child is made current in the
                // same frame.
                if(currentChild.LateUpdateChild()) {
                    FinishCurrentChild();
                }
            }

            // The real position is updated every frame after the child runs, even when that child
            // just finished.
            realPosition.UpdatePosition();
        }

        private void OnDestroy()
        {
            // Detaches the animation event handler registered in ResistEventReceiver, so the
            // body's animator stops calling into this component.
            RemoveEventReceiver.SafeCall();
            if (variables != null)
            {
                variables.OnDestroyByMarionette();
            }
        }

        // MarionetteChild用のアクセサー
        #region marionetteChild accessor
        private TChild EnqueueChild<TChild>(
            Action<TChild> setParameterFunction = null)
                where TChild : MarionetteChild
        {
            // The child is a component on this GameObject. Its parameters are set before it is
            // queued and before its Init runs.
            var child = gameObject.AddComponent<TChild>();
            setParameterFunction.SafeCall(child);
            childrenQueue.Enqueue(child);
            return child;
        }
        #endregion
        private void DequeueChild()
        {
            if (currentChild != null)
            {
                return;
            }
            // An empty queue gets an idling child plus a warning, so the Dequeue below never sees
            // an empty queue.
            if (childrenQueue.Count <= 0)
            {
                EnqueueChild<MarionetteChildIdling>();
                Debug.LogWarning("empty marionette children queue");
            }
            currentChild = childrenQueue.Dequeue();
            // The child receives this marionette and reaches the parts through
            // IMarionetteAccessor.
            currentChild.Init(this);
            childStartTimeSeconds = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Finishes and destroys the current child, then dequeues the next, so a child is always
        /// current after this call.
        /// </summary>
        private void FinishCurrentChild()
        {
            if(currentChild != null) {
                currentChild.FinishChild();
                GameObject.Destroy(currentChild);
                currentChild = null;
            }
            DequeueChild();
        }

        /// <summary>
        /// Passed to MarionetteBody as a callback. It subscribes to the body's animator events and
        /// stores the matching unsubscribe in RemoveEventReceiver for OnDestroy; only the latest
        /// registration is kept.
        /// </summary>
        private void ResistEventReceiver(CaptainUnitBody body)
        {
            body.bodyAnimator.AnimationEvent += ReceiveAnimationEvent;
            RemoveEventReceiver = () =>
            {
                body.bodyAnimator.AnimationEvent -= ReceiveAnimationEvent;
            };
        }

        /// <summary>
        /// Forwards the animation event number, together with this marionette, to MarionetteEvents.
        /// </summary>
        private void ReceiveAnimationEvent(
            object sender, AnimationEventArgs eventArg)
        {
            MarionetteEvents.DoEvent(this, eventArg.eventNumber);
        }

        /// <summary>
        /// Every part gets this marionette as its owner; the body also gets the event registration
        /// callback.
        /// </summary>
        private void InitParts()
        {
            body = new MarionetteBody(
                this,
                ResistEventReceiver
            );
            voice = new MarionetteVoice(this);
            realPosition = new MarionetteRealPosition(this);
            virtualPosition = new MarionetteVirtualPosition(this);
            pose = new MarionettePose(this);
            angle = new MarionetteAngle(this);
            variables = new MarionetteVariables(this);
            parameters = new MarionetteParameters(this);
            InitInterrupters();
        }

        private void InitInterrupters()
        {
            InterrupterInvisibleState = new MarionetteInterrupterInvisibleState(this);
            InterrupterInvisibleStateDirect = new MarionetteInterrupterInvisibleStateDirect(this);
            InterrupterFalling = new MarionetteInterrupterFalling(this);
            InterrupterLiftingTile = new MarionetteInterrupterLiftingTile(this);
            InterrupterTappingSelf = new MarionetteInterrupterTappingSelf(this);
        }

        /// <summary>
        /// 現在いるLandingSpotたちを取得する
        /// </summary>
        public IEnumerable<LandingSpot> CurrentLandingSpots
        {
            get
            {
                return virtualPosition.CurrentLandingSpots();
            }
        }

        /// <summary>
        /// 現在いるLandingSpotを取得する
        /// </summary>
        public Option<LandingSpot> CurrentLandingSpot
        {
            get
            {
                return virtualPosition.CurrentLandingSpot;
            }
        }
    }
}
