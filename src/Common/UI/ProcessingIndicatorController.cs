/*
 * Shows a shared loading indicator while any tracked work is in progress. StartProcessing
 * registers an entry in either the touch-blocking set or the plain set, and FinishProcessing
 * removes it. Network requests register automatically through NetworkMaster's start event. Each
 * frame, Update runs queued actions, drops entries past the expiry time, and then creates, shows
 * or removes the indicator, using the modal one whenever a touch-blocking entry exists. The shared
 * collections are guarded by lock(this).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Elrezo.Concurrent;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Common;

namespace Belretec.Common.UI
{
    public class ProcessingIndicatorController : IndependentSingletonMonoBehaviour<ProcessingIndicatorController>, IAutoCreate
    {
        [SerializeField] private ProcessingIndicator indicatorPrefab;
        [SerializeField] private ModalProcessingIndicator modalIndicatorPrefab;

        private ProcessingIndicator indicator;
        private ModalProcessingIndicator modalIndicator;

        /// <summary>
        /// Setting Message also updates the indicator on screen; Clear resets it to the default.
        /// </summary>
        private string message = defaultMessage;
        public string Message
        {
            get { return message; }
            set
            {
                message = value;

                if (currentIndicator != null)
                {
                    currentIndicator.SetMessage(message);
                }
            }
        }

        private ProcessingIndicator currentIndicator;
        /// <summary>
        /// notZeroStartTime and wasZero measure how long work has been pending without a gap, for
        /// the show delay.
        /// </summary>
        private float notZeroStartTime;
        private bool wasZero = true;
        private static readonly string defaultMessage = "通信中";

        /// <summary>
        /// Work deferred to the next Update on Unity's main thread, such as stamping start times
        /// with Time.time.
        /// </summary>
        private Queue<Action> actionQueue = new Queue<Action>();
        /// <summary>
        /// Holds expiry deadlines in the order they were added. Time.time does not decrease, so the
        /// front is the earliest deadline and one Peek tells whether any deadline has passed.
        /// </summary>
        private Queue<float> expireCandidates = new Queue<float>();
        private Dictionary<long, ProcessingInfo> processings = new Dictionary<long, ProcessingInfo>();
        private Dictionary<long, ProcessingInfo> processingsWithShuttingTouch = new Dictionary<long, ProcessingInfo>();

        private long nextId = 0;
        /// <summary>
        /// An entry is dropped after 29 seconds even if it never finishes. The indicator shows its
        /// loading state only after 0.5 seconds of continuous pending work.
        /// </summary>
        private const float ExpireTime = 29.0f;
        private const float ShowDelay = 0.5f;

        void Awake()
        {
            NetworkMaster.Instance.OnStartCommunicate += OnCommunicateStart;
        }

        protected override void OnDestroy()
        {
            if (NetworkMaster.Instance != null)
            {
                NetworkMaster.Instance.OnStartCommunicate -= OnCommunicateStart;
            }
            base.OnDestroy();
        }

        void Update()
        {
            InvokeWaitedActions();
            CheckExpiredRequest();
            ShowIndicator();
        }

        void CheckExpiredRequest()
        {
            bool hasExpired = false;

            lock(this)
            {
                // The queue only signals that some deadline has passed; the dictionaries are then
                // scanned to find which entries are actually old.
                while (expireCandidates.Count != 0 && expireCandidates.Peek() < Time.time)
                {
                    expireCandidates.Dequeue();
                    hasExpired = true;
                }
            }

            if (hasExpired)
            {
                CheckExpiredRequestInDictionary(processings);
                CheckExpiredRequestInDictionary(processingsWithShuttingTouch);
            }
        }

        void CheckExpiredRequestInDictionary(Dictionary<long, ProcessingInfo> dictionary)
        {
            lock(this)
            {
                List<long> removeKeyList = new List<long>();
                foreach (var keyValue in dictionary)
                {
                    var info = keyValue.Value;
                    // Entries with startTime -1 are skipped. Example: an entry started at 10.0 is
                    // removed on the first check after 39.0.
                    if (info.startTime != -1.0f && info.startTime + ExpireTime < Time.time)
                    {
                        Debug.LogWarningFormat("Expire processing request because takes too long: {0}", info);
                        removeKeyList.Add(keyValue.Key);
                    }
                }

                // Keys are collected first because removing from a Dictionary while enumerating it
                // throws.
                foreach (var key in removeKeyList)
                {
                    dictionary.Remove(key);
                }
            }
        }

        void ShowIndicator()
        {
            lock(this)
            {
                if (processings.Count != 0 || processingsWithShuttingTouch.Count != 0)
                {
                    // Create is called every frame while work is pending; it returns early when
                    // the matching indicator already exists.
                    Create(processingsWithShuttingTouch.Count != 0);
                    if (wasZero)
                    {
                        notZeroStartTime = Time.time;
                    }
                    wasZero = false;
                    // Example: work pending from 3.0 reaches ShowLoading only in frames after 3.5,
                    // so requests that finish sooner never show the loading state.
                    if (notZeroStartTime + ShowDelay < Time.time)
                    {
                        Show();
                    }
                }
                else
                {
                    wasZero = true;
                    Remove();
                }
            }
        }

        void InvokeWaitedActions()
        {
            lock(this)
            {
                while (actionQueue.Count > 0)
                {
                    var action = actionQueue.Dequeue();
                    // Actions run inside the lock. An action that locks again, as
                    // StartProcessing's does, still works because C# locks are re-entrant on the
                    // same thread.
                    action();
                }
            }
        }

        void OnCommunicateStart(Future future, BelretecClient sender)
        {
            string reason = future.ToString();
            // Network requests are registered as touch-blocking.
            var info = StartProcessing(sender, reason, true);
            lock(this)
            {
                // 通信直後にコンテキストが切り替わることがないように、専用キューで処理
                actionQueue.Enqueue(() =>
                {
                    future.OnComplete((r) =>
                    {
                        FinishProcessing(info);
                    });
                });
            }
        }

        public ProcessingInfo StartProcessing(object worker = null, string reason = "", bool shutTouch = true)
        {
            lock(this)
            {
                // Ids come from a counter, so each entry started on this controller gets a
                // distinct key.
                var ret = new ProcessingInfo(nextId, worker, reason);
                nextId++;
                if (shutTouch)
                {
                    processingsWithShuttingTouch[ret.id] = ret;
                }
                else
                {
                    processings[ret.id] = ret;
                }

                // The start time is stamped at the next Update rather than now, so the expiry
                // countdown begins from that frame.
                actionQueue.Enqueue(() =>
                {
                    lock(this)
                    {
                        ret.startTime = Time.time;
                        expireCandidates.Enqueue(Time.time + ExpireTime);
                    }
                });

                return ret;
            }
        }

        public void FinishProcessing(ProcessingInfo info)
        {
            if (info == null)
            {
                return;
            }
            lock(this)
            {
                var id = info.id;
                // The id is removed from both sets; finishing an unknown or already expired entry
                // does nothing.
                if (processings.ContainsKey(id))
                {
                    processings.Remove(id);
                }
                if (processingsWithShuttingTouch.ContainsKey(id))
                {
                    processingsWithShuttingTouch.Remove(id);
                }
            }
        }

        public void Clear()
        {
            lock(this)
            {
                processings.Clear();
                processingsWithShuttingTouch.Clear();
                // Clearing actionQueue also drops pending start stamps and completion hookups, so
                // requests that are already running stop being tracked.
                actionQueue.Clear();
                expireCandidates.Clear();
                Remove();
                Message = defaultMessage;
            }
        }

        void Remove()
        {
            // The indicator is detached only when CloseCanvas returns true. Otherwise it stays
            // current, and ShowIndicator calls Remove again on the next frame.
            if (currentIndicator != null && currentIndicator.CloseCanvas())
            {
                currentIndicator.SetParent(transform);
                currentIndicator.gameObject.SetActive(false);
                currentIndicator = null;
            }
        }

        void Show()
        {
            if (currentIndicator != null)
            {
                currentIndicator.ShowLoading();
            }
        }

        void Create(bool isModal = true)
        {
            // No indicator is created during a scene transition; ShowIndicator tries again on
            // later frames.
            if (OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.IsTransitioning)
            {
                return;
            }

            if (currentIndicator != null)
            {
                bool wasModal = (currentIndicator == modalIndicator);
                // Switching between modal and plain removes the current indicator so the matching
                // one can be opened.
                if (wasModal != isModal)
                {
                    Remove();
                }
            }
            
            if (currentIndicator == null )
            {
                if (isModal)
                {
                    // Each prefab is instantiated once, and the instance is reused afterwards.
                    if (modalIndicator == null)
                    {
                        modalIndicator = Instantiate(modalIndicatorPrefab);
                    }
                    currentIndicator = modalIndicator;
                }
                else
                {
                   if (indicator == null)
                    {
                        indicator = Instantiate(indicatorPrefab);
                    }
                    currentIndicator = indicator;
                }
                
                currentIndicator.gameObject.SetActive(true);
                currentIndicator.GetComponent<Canvas>().enabled = true;
                currentIndicator.GetComponent<CanvasScaler>().enabled = true;
                currentIndicator.GetComponent<GraphicRaycaster>().enabled = true;
                currentIndicator.GetComponent<Animator>().enabled = true;

                SingletonMonoBehaviour<UICanvas.CanvasStack>.GetInstance(gameObject.scene).OpenCanvas(currentIndicator);

                if (!Message.IsNullOrEmpty())
                {
                    currentIndicator.SetMessage(Message);
                }
            }
        }
    }
}
