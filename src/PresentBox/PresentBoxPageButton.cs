/*
 * Base for page navigation buttons. A click asks the builder to load the current page plus a
 * signed offset. The button enables or disables itself from the current and maximum page. Changes
 * to either value only raise a flag, and LateUpdate recomputes the state once, so the two values
 * set together by one load give a single refresh.
 */
using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.PresentBox {
    public abstract class PresentBoxPageButton : ButtonEventTrigger {
        private bool needUpdate;
        /// <summary>
        /// Signed page offset added on click. Its sign alone decides which bound UpdateState
        /// checks, and zero keeps the button disabled.
        /// </summary>
        protected abstract int PageVariation { get; }

        protected override void Start() {
            base.Start();

            // Nothing is clamped here: on page 3 an offset of 10 requests page 13, and the page
            // actually shown comes from the load result.
            onClick.AddListener(() => {
                PresentBoxUIRoot.Instance.UIBuilder.RequestUpdate(PresentBoxUIRoot.Instance.Variables.CurrentPage.Value + PageVariation);
            });

            AddEventHandlers();
        }

        private void AddEventHandlers() {
            // A missing root or variables is logged and leaves the button unsubscribed, so its
            // state is then never recomputed.
            if (PresentBoxUIRoot.Instance == null) {
                Debug.LogError("cannot access present box UI root");
                return;
            }

            var variables = PresentBoxUIRoot.Instance.Variables;

            if (variables == null) {
                Debug.LogError("cannot access present box UI variables");
                return;
            }

            variables.CurrentPage.Changing += OnCurrentPageChanging;
            variables.MaxPage.Changing += OnMaxPageChanging;
        }

        protected override void OnDestroy() {
            RemoveEventHandlers();

            base.OnDestroy();
        }

        private void RemoveEventHandlers() {
            if (PresentBoxUIRoot.Instance == null) {
                return;
            }

            var variables = PresentBoxUIRoot.Instance.Variables;

            if (variables == null) {
                return;
            }

            variables.CurrentPage.Changing -= OnCurrentPageChanging;
            variables.MaxPage.Changing -= OnMaxPageChanging;
        }

        private void OnCurrentPageChanging(int newPage) {
            needUpdate = true;
        }

        private void OnMaxPageChanging(int? newPage) {
            needUpdate = true;
        }

        private void LateUpdate() {
            if (!needUpdate) {
                return;
            }

            needUpdate = false;

            UpdateState();
        }

        private void UpdateState() {
            var variables = PresentBoxUIRoot.Instance.Variables;

            if (PageVariation < 0) {
                if (variables.CurrentPage.Value > 1) {
                    SetEnabledState();
                }
                else {
                    SetDisabledState();
                }
            }
            else if (PageVariation > 0) {
                var maxPage = variables.MaxPage.Value;

                // A null maximum means no known last page, so forward stays enabled. With a
                // maximum of 5, page 5 disables it and page 4 enables it.
                if (maxPage == null) {
                    SetEnabledState();
                }
                else if (variables.MaxPage.Value <= variables.CurrentPage.Value) {
                    SetDisabledState();
                }
                else {
                    SetEnabledState();
                }
            }
            else {
                SetDisabledState();
            }
        }
    }
}
