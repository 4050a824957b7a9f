/*
 * Builds the static present box frame and then loads page data into the shared variables.
 * InstantiateUI creates the pillars and two decorated marble plates, then hands back the coroutine
 * that loads the current page. Each load, from InstantiateUI or RequestUpdate, runs one at a time
 * behind isUpdating. It puts the root in Waiting, fetches the page through PresentBoxCache with
 * the current filter, and writes the ids, page and max page before returning to Normal.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.PresentBox {
    public class PresentBoxUIBuilder : MonoBehaviour {
        [SerializeField]
        private RectTransform frameTransform;

        [SerializeField]
        private RectTransform partsTransform;

        [SerializeField]
        private RectTransform buttonsMarblePlateTransform;

        [SerializeField]
        private RectTransform foundationMarblePlateTransform;

        /// <summary>
        /// True while a page load is running; later loads poll it each frame until it clears.
        /// </summary>
        private bool isUpdating;
        private const string TitleImagePath = "Common/TitleBar/PresentBox";

        private void Start() {
            AddEventHandlers();
        }

        private void AddEventHandlers() {
            var variables = PresentBoxUIRoot.Instance.Variables;

            if (variables == null) {
                Debug.LogError("cannot access present box UI variables");
                return;
            }
        }

        private void OnDestroy() {
            RemoveEventHandlers();
        }

        private void RemoveEventHandlers() {
            if (PresentBoxUIRoot.Instance == null) {
                return;
            }

            var variables = PresentBoxUIRoot.Instance.Variables;

            if (variables == null) {
                return;
            }
        }

        /// <summary>
        /// There is no yield in this method, so the body runs fully at the call. The returned
        /// enumerator is the page load itself, which the caller must start as a coroutine for data
        /// to arrive.
        /// </summary>
        public IEnumerator InstantiateUI() {
            CommonUIInstantiater.PillarTopBar(frameTransform);
            CommonUIInstantiater.LeftCardListPillar(frameTransform);
            CommonUIInstantiater.RightCardListPillar(frameTransform);

            MarblePlateInstantiater.CreatePlate(buttonsMarblePlateTransform)
                .SetWhiteColor()
                .CornerDecorationParent
                    .CreateDecoration()
                    .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.Normal)
                    .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                    .HideDecoration(CornerDecoration.Corner.BottomLeft)
                    .HideDecoration(CornerDecoration.Corner.BottomRight)
                    .SetWhiteColor();

            MarblePlateInstantiater.CreatePlate(foundationMarblePlateTransform)
                .SetWhiteColor()
                .CornerDecorationParent
                    .CreateDecoration()
                    .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.Normal)
                    .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.SmallGrass)
                    .SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.SmallGrass)
                    .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.Normal)
                    .SetWhiteColor();

            // CurrentPage is read now, so Init must have set it before this call; the first load
            // therefore asks for page 1.
            return UpdateScrollVariablesAsync(PresentBoxUIRoot.Instance.Variables.CurrentPage.Value);
        }

        private IEnumerator UpdateScrollVariablesAsync(int page) {
            // Whichever waiting load resumes first after the flag clears takes it, and the rest
            // keep waiting.
            while (isUpdating) {
                yield return null;
            }

            isUpdating = true;

            PresentBoxUIRoot.Instance.ChangeState(PresentBoxState.Waiting);

            var variables = PresentBoxUIRoot.Instance.Variables;

            // CurrentFilter is read only after the wait, so a category or group set just before
            // RequestUpdate is the one applied.
            yield return StartCoroutine(
                PresentBoxCache.Instance.GetList(
                    page,
                    (result) => {
                        variables.PresentBoxIdsOnPage.SetValue(result.PresentBoxIds);
                        // The stored page is the one the result reports, which need not be the
                        // number requested.
                        variables.CurrentPage.SetValue(result.CurrentPage);
                        variables.MaxPage.SetValue(result.MaxPage);
                    },
                    variables.CurrentFilter
                )
            );

            PresentBoxUIRoot.Instance.ChangeState(PresentBoxState.Normal);

            isUpdating = false;
        }

        public void RequestUpdate(int page) {
            StartCoroutine(UpdateScrollVariablesAsync(page));
        }
    }
}
