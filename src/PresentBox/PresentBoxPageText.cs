/*
 * Shows the page indicator text and refreshes it once in LateUpdate after the current or maximum
 * page has changed. The change handlers only set a flag, so both values written by one page load
 * give a single text update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.PresentBox {
    public class PresentBoxPageText : MonoBehaviour {
        [SerializeField]
        private Text pageText;
        private bool needUpdate;

        private void Start() {
            AddEventHandlers();
        }

        private void AddEventHandlers() {
            // Start needs the root to exist. Only missing variables are handled, by logging and
            // staying unsubscribed.
            var variables = PresentBoxUIRoot.Instance.Variables;

            if (variables == null) {
                Debug.LogError("cannot access present box UI variables");
                return;
            }

            variables.CurrentPage.Changing += OnCurrentPageChanging;
            variables.MaxPage.Changing += OnMaxPageChanging;
        }

        private void OnDestroy() {
            RemoveEventHandlers();
        }

        private void RemoveEventHandlers() {
            // The root can already be gone during teardown, so nothing is unsubscribed then.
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

            UpdateText();
        }

        private void UpdateText() {
            var variables = PresentBoxUIRoot.Instance.Variables;

            var maxPage = variables.MaxPage.Value;

            // With a known maximum the text reads like "3 / 5"; while MaxPage is null only "3" is
            // shown.
            if (maxPage.HasValue) {
                pageText.text = variables.CurrentPage.Value + " / " + variables.MaxPage.Value.Value;
            }
            else {
                pageText.text = variables.CurrentPage.Value.ToString();
            }
        }
    }
}
