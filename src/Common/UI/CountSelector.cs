/*
 * A plus and minus button pair that steps an integer Count within [min, max] while a button is
 * held. Init must run first: it sets the range and starting value, replaces each button's
 * EventTrigger entries with pointer-down and pointer-up handlers, and raises onCountChanged once
 * with equal old and new values. Pointer-down starts the CountChanger coroutine, which steps at
 * once and then repeats with shrinking delays until pointer-up stops it. Each step clamps the
 * value, raises onCountChanged, and refreshes the enabled look of both buttons.
 */
using System.Collections;
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Belretec.Common.UI
{
    public class CountSelector : MonoBehaviour
    {
        /// <summary>
        /// Receives the value before and after a step; at a limit, clamping leaves both equal, and
        /// the event is still raised.
        /// </summary>
        public delegate void CountChangedEventHandler(int currentCount, int newCount);

        [SerializeField]
        private ButtonEventTrigger plusButton;
        [SerializeField]
        private ButtonEventTrigger minusButton;
        
        /// <summary>
        /// Serialized for the inspector, but Init overwrites it with first.
        /// </summary>
        public int Count = 0;

        /// <summary>
        /// The running repeat coroutine, null while no button is held; Debug.Assert reports a press
        /// that arrives while one is still running.
        /// </summary>
        private Coroutine countChanger;
        private int minCount;
        private int maxCount;

        private const float INITIAL_SLEEP = 0.3f;
        /// <summary>
        /// Lower bound on the delay between repeated steps during a long hold.
        /// </summary>
        private const float SLEEP_MIN = 0.02f;

        public event CountChangedEventHandler onCountChanged;

        public void Init(int min, int max, int first)
        {
            Count = first;
            countChanger = null;
            minCount = min;
            maxCount = max;
            InitButtons();
            UpdateCountSelectorButtonInteractive();
            
            if (onCountChanged != null) {
                onCountChanged(Count, Count);
            }
        }

        private void InitButtons()
        {
            var minusButtonHolder = minusButton.GetOrAddComponent<EventTrigger>();
            InitButtonsAction(
                minusButtonHolder, x => {
                    Debug.Assert(countChanger == null);
                    countChanger = StartCoroutine(CountChanger(false));
                }, x => {
                    // Pointer-up stops the coroutine stored for this component, whichever button
                    // started it.
                    StopCoroutine(countChanger);
                    countChanger = null;
                }
            );

            var plusButtonHolder = plusButton.GetOrAddComponent<EventTrigger>();
            InitButtonsAction(
                plusButtonHolder, x => {
                    Debug.Assert(countChanger == null);
                    countChanger = StartCoroutine(CountChanger(true));
                }, x => {
                    StopCoroutine(countChanger);
                    countChanger = null;
                }
            );

            UpdateCountSelectorButtonInteractive();
        }

        private void InitButtonsAction(EventTrigger trigger, UnityAction<BaseEventData> down, UnityAction<BaseEventData> up)
        {
            // Assigning a new list drops earlier entries, so calling Init again does not stack
            // handlers.
            trigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();

            // pressedId
            var pressedEntry = createTrigger(EventTriggerType.PointerDown, down);
            trigger.triggers.Add(pressedEntry);

            // pointerUpId
            var upTriggerEntry = createTrigger(EventTriggerType.PointerUp, up);
            trigger.triggers.Add(upTriggerEntry);
        }

        private EventTrigger.Entry createTrigger(EventTriggerType type,
                                                 UnityAction<BaseEventData> action)
        {
            var entry = new EventTrigger.Entry();
            entry.eventID = type;
            entry.callback.AddListener(action);
            return entry;
        }

        private IEnumerator CountChanger(bool isUp)
        {
            var count = 1;
            var sleep_time = 1.0f;

            while (true) {

                var current = Count;
                // Clamps with Max against minCount and then Min against maxCount; if min were
                // above max, maxCount would win.
                Count = Mathf.Min(
                    Mathf.Max(minCount, Count + (isUp ? 1 : -1)), maxCount);
                
                if (onCountChanged != null) {
                    onCountChanged(current, Count);
                }
                
                UpdateCountSelectorButtonInteractive();

                // The delay is 1/count: 1 s after the first step, 0.5 s after the second, 1/3 s
                // after the third, and the 0.02 s floor from the 50th step on.
                sleep_time = Mathf.Max(1.0f / count, SLEEP_MIN);
                count++;
                yield return new WaitForSeconds(sleep_time);
            }
        }

        private void UpdateCountSelectorButtonInteractive()
        {
            // A button is disabled only when Count equals its bound exactly; a starting value
            // outside the range leaves both enabled.
            if (Count != minCount) {
                minusButton.SetEnabledState();
            } else {
                minusButton.SetDisabledState();
            }
            
            if (Count != maxCount) {
                plusButton.SetEnabledState();
            } else {
                plusButton.SetDisabledState();
            }
        }
    }
}
