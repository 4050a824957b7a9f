/*
 * Holds the observable values shared across the present box UI: current page, nullable maximum
 * page, ids on the page, and the selected category and group. Loads write the page data, while the
 * page buttons and page text listen for changes.
 */
using Belretec.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.PresentBox {
    public class PresentBoxUIVariables : MonoBehaviour {
        private VariableWithChangingEvent<int> currentPage = new VariableWithChangingEvent<int>();
        /// <summary>
        /// Null means no maximum is known. It stays null until a load sets it, and the forward
        /// button treats that as enabled.
        /// </summary>
        private VariableWithChangingEvent<int?> maxPage = new VariableWithChangingEvent<int?>();
        private VariableWithChangingEvent<IEnumerable<long>> presentBoxIdsOnPage = new VariableWithChangingEvent<IEnumerable<long>>();
        private VariableWithChangingEvent<SelectingPresentBoxCategory> presentBoxCategory = new VariableWithChangingEvent<SelectingPresentBoxCategory>();
        private VariableWithChangingEvent<SelectingPresentBoxGroup> presentBoxGroup = new VariableWithChangingEvent<SelectingPresentBoxGroup>();

        public VariableWithChangingEvent<int> CurrentPage { get { return currentPage; } }
        public VariableWithChangingEvent<int?> MaxPage { get { return maxPage; } }
        public VariableWithChangingEvent<IEnumerable<long>> PresentBoxIdsOnPage { get { return presentBoxIdsOnPage; } }
        public VariableWithChangingEvent<SelectingPresentBoxCategory> PresentBoxCategory { get { return presentBoxCategory; } }
        public VariableWithChangingEvent<SelectingPresentBoxGroup> PresentBoxGroup { get { return presentBoxGroup; } }

        /// <summary>
        /// Sets page 1 and the default category and group; MaxPage and the id list are left
        /// untouched.
        /// </summary>
        public void Init() {
            currentPage.SetValue(1);

            presentBoxCategory.SetValue(SelectingPresentBoxCategory.All);
            presentBoxGroup.SetValue(SelectingPresentBoxGroup.BeforeReceive);
        }

        /// <summary>
        /// Builds a new filter from the category and group at each read.
        /// </summary>
        public PresentBoxFilter CurrentFilter {
            get { return new PresentBoxFilter(presentBoxCategory.Value, presentBoxGroup.Value); }
        }
    }
}
