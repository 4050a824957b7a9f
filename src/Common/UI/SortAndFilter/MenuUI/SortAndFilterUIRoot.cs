/*
 * Scene singleton that connects the builder, the canvas and the shared variables of the
 * sort-and-filter screen. It starts them in order and handles the cancel and OK buttons, telling
 * the caller what happened before the canvas is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.UI.Input;

namespace Belretec.Common.UI.SortAndFilter.MenuUI
{
    public class SortAndFilterUIRoot : SingletonMonoBehaviour<SortAndFilterUIRoot>
    {
        [SerializeField]
        private SortAndFilterUIBuilder builder;
        [SerializeField]
        private SortAndFilterUICanvas uiCanvas;
        [SerializeField]
        private SortAndFilterUIVariables variables;

        public SortAndFilterUIBuilder Builder
        {
            get
            {
                return builder;
            }
        }

        public SortAndFilterUICanvas UICanvas
        {
            get
            {
                return uiCanvas;
            }
        }

        public SortAndFilterUIVariables Variables
        {
            get
            {
                return variables;
            }
        }

        public void Init(ISortAndFilterUICaller caller)
        {
            // Variables must hold the caller before Build runs, because the builder and the
            // buttons read the caller's keys and filters.
            Variables.Init(caller);
            Builder.Build();
        }

        //キャンセル操作で気に込まないソートアンドフィルターを変えたとき用に元に戻す
        public void ClickCancelButton()
        {
            // The caller is told to re-apply so that its list shows the restored state again.
            Variables.RestoreSortAndFilter();
            Variables.Caller.ChangeSortAndFilter();
            uiCanvas.Hide();
        }

        public void ClickOKButton()
        {
            // Persists the changes, so the snapshot taken at open is not used.
            Variables.ConfirmChanges();
            Variables.Caller.FinishChangingSortAndFilter();
            uiCanvas.Hide();
        }
    }
}
