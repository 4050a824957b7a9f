/*
 * Builds the contents of the replay window from an IScenarioReplayUIPlan: a titled window, an
 * optional header row, and then rows of buttons under a vertical layout group. Buttons are split
 * into rows by a fixed allotment table, with a computed fallback for larger counts. Each button is
 * instantiated from a prefab and initialised with its plan and with this builder, which exposes
 * BlockCover.
 */
using System.Collections.Generic;
using Belretec.Common.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Belretec.Quest.ScenarioReplay {
    public class ScenarioReplayUIBuilder : MonoBehaviour {
        private const string TitleText = @"ストーリー";

        [SerializeField]
        private RectTransform windowParent;

        [SerializeField]
        private VerticalLayoutGroup content;

        [SerializeField]
        private HorizontalLayoutGroup rowPrefab;

        [SerializeField]
        private ScenarioReplayHeader headerPrefab;

        [SerializeField]
        private ScenarioReplayButton buttonPrefab;

        [SerializeField]
        private GraphicCast blockCover;

        public GraphicCast BlockCover => blockCover;

        /// <summary>
        /// Row sizes for each button count, from top to bottom. Each entry sums to its key: 7
        /// buttons become rows of 3, 3 and 1, and 10 buttons become 4, 4 and 2.
        /// </summary>
        private static readonly Dictionary<int, int[]> allotments = new Dictionary<int, int[]>() {
            { 0, new int[0] },
            { 1, new int[1] { 1 } },
            { 2, new int[1] { 2 } },
            { 3, new int[1] { 3 } },
            { 4, new int[2] { 2, 2 } },
            { 5, new int[2] { 3, 2 } },
            { 6, new int[2] { 3, 3 } },
            { 7, new int[3] { 3, 3, 1 } },
            { 8, new int[3] { 3, 3, 2 } },
            { 9, new int[3] { 3, 3, 3 } },
            { 10, new int[3] { 4, 4, 2 } },
            { 11, new int[3] { 4, 4, 3 } },
            { 12, new int[3] { 4, 4, 4 } },
        };

        /// <summary>
        /// The header is attached to content before the rows, so in the vertical layout it sits
        /// above them.
        /// </summary>
        public void Build(IScenarioReplayUIPlan plan) {
            CreateWindow();

            if (plan.Header) {
                CreateHeader(plan.HeaderText);
            }

            CreateButtonRows(plan.Buttons);
        }

        private void CreateWindow() {
            var window = WindowInstantiater.CreateWindow(windowParent, TitleText);
            window.ShowBottomBar(true);
        }

        private void AddEdgeRow() {
            var go = new GameObject();
            var le = go.AddComponent<LayoutElement>();
            le.flexibleHeight = float.MaxValue;
            le.transform.SetParent(content.transform);
        }

        private void CreateHeader(string headerText) {
            var row = Instantiate(headerPrefab);
            row.SetParent(content.transform);
            row.Init(headerText);
        }

        /// <summary>
        /// Buttons are consumed in plan order, and each GetRange starts where the previous row
        /// ended. Every allotment sums to the button count, so the last range ends exactly at the
        /// end of the list, and zero buttons yield no rows.
        /// </summary>
        private void CreateButtonRows(List<IScenarioReplayButtonPlan> buttonList) {
            var allotment = GetAllotment(buttonList.Count);
            var index = 0;

            foreach (var count in allotment) {
                var row = CreateButtonRow(buttonList.GetRange(index, count));
                row.SetParent(content.transform);
                index += count;
            }
        }

        /// <summary>
        /// Counts above twelve fall back to three rows. The first two rows hold (count - 1) / 3 + 1
        /// buttons each and the last row takes the rest, so 13 buttons give rows of 5, 5 and 3.
        /// </summary>
        private int[] GetAllotment(int count) {
            int[] ret;
            if (allotments.TryGetValue(count, out ret)) {
                return ret;
            }

            var numInRow = (count - 1) / 3 + 1;
            return new int[3] { numInRow, numInRow, count - numInRow * 2 };
        }

        /// <summary>
        /// The row is created unparented, and the caller attaches it to content.
        /// </summary>
        private HorizontalLayoutGroup CreateButtonRow(List<IScenarioReplayButtonPlan> buttonList) {
            var row = Instantiate(rowPrefab);

            foreach (var buttonParameter in buttonList) {
                var button = CreateButton(buttonParameter);
                button.SetParent(row.transform);
            }

            return row;
        }

        private void AddEdgeColumn(Transform parent) {
            var go = new GameObject();
            var le = go.AddComponent<LayoutElement>();
            le.flexibleWidth = float.MaxValue;
            le.transform.SetParent(parent);
        }

        private ScenarioReplayButton CreateButton(IScenarioReplayButtonPlan buttonParameter) {
            var button = Instantiate(buttonPrefab);

            button.Init(buttonParameter, this);

            return button;
        }
    }
}
