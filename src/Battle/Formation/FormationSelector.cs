/*
 * Pages through the owned formations in an infinite scroll and announces the formation on the
 * current page. Init refreshes the owned-formation cache and adds each known formation as an item.
 * It then wires the page controller and the optional page icons, moves to formation id 1 if that
 * id is among the items, and only then calls the base Init with the caller's callback. Page
 * changes raise ChangeFormation. OnTap, which FormationSelectPopup.Open installs as the tap action
 * when given this selector as owner, jumps to the tapped formation's page.
 */
using Belretec.Network.API.Models.Responses;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using UnityEngine;
using System;
using Elrezo;
using System.Linq;

namespace Belretec.Battle.Formation
{
    public class FormationSelector : BasicInfiniteScrollSetup<FormationData>, IFormationOwner
    {
        [SerializeField]
        private BattleGUI battleGUI;

        [SerializeField]
        protected ScrollPagingController controller;
        [SerializeField]
        protected PageSelectionIcons pageSelectionIcons;

        /// <summary>
        /// Guards SetCurrentFormation, because until Init's cache callback runs there are no items
        /// and no controller setup to page through.
        /// </summary>
        bool isSetUp = false;

        public Singletons Singletons
        {
            get { return battleGUI.Singletons; }
        }

        /// <summary>
        /// Starts with a private no-op handler that no subscriber can remove, so it is never null.
        /// </summary>
        private EventHandler<FormationEventArgs> ChangeFormationCallback
            = new EventHandler<FormationEventArgs>((sender, e) => { });

        public event EventHandler<FormationEventArgs> ChangeFormation
        {
            add { ChangeFormationCallback += value; }
            remove { ChangeFormationCallback -= value; }
        }

        //現在の陣形を設定するため、callback()の前に呼ばれていること
        public override void Init(Action callback)
        {
            StartCoroutine(OwnedFormationsCache.Instance.UpdateCache((formationInfo) =>
            {
                LoadData(formationInfo);

                //ページコントローラの初期化
                controller.Init(ItemMax);
                //外部からインデックスを取得し、表示する
                controller.GetIndex = GetIndex;
                //ページインデックスのリスナ
                controller.ChangePageEvent += OnChangePage;

                if (pageSelectionIcons) //未設定でも動くようにしておく
                {
                    pageSelectionIcons.Init(controller, ItemMax);
                }

                isSetUp = true;
                // Runs after isSetUp is set so that the page change is applied; if no item has id
                // 1, the controller stays on its initial page.
                SetCurrentFormation(1L);

                base.Init(callback);
            }));
        }

        private void LoadData(OwnedFormationsResponseInfo info)
        {
            var dic = FormationStorage.Instance.GetAllDataDictionary();
            // Ids without storage data are skipped, so item indexes follow formationIds with the
            // unknown ids removed.
            info.formationIds.Select(id => dic.GetValueOrDefault(id)).Where(i => i != null).ToList()
                .ForEach(f => { AddItem(f); });
        }


        public FormationData GetCurrentFormation()
        {
            return GetItem(controller.CurrentPage);
        }

        public void SetCurrentFormation(long formationId)
        {
            if (isSetUp)
            {
                // An id not in the list is ignored, and the page does not move.
                var formation = itemList.Find(f => f.id == formationId);
                if (formation != null)
                {
                    controller.SetPage(itemList.IndexOf(formation));
                }
            }
        }


        //----IInfiniteScrollSetup messages
        public override void OnUpdateItem(int itemCount, UnityEngine.GameObject obj)
        {
            var item = obj.GetComponentInChildren<FormationItem>();
            var itemValue = GetItem(itemCount);
            item.UpdateItem(itemValue);
        }


        public void OnChangePage(int itemIndex)
        {
            var formation = GetItem(itemIndex);
            // Raised for every page change the controller reports, carrying the item found at that
            // index.
            ChangeFormationCallback?.Invoke(this, new FormationEventArgs(formation));
        }

        public void OnTap(FormationData formation)
        {
            UnityEngine.Debug.Log("selected formation=" + formation.id);
            SetCurrentFormation(formation.id);
        }

        public class FormationEventArgs : EventArgs
        {
            public FormationData formation;

            public FormationEventArgs(FormationData formation)
            {
                this.formation = formation;
            }
        }

        public Option<FormationData> CurrentFormationOpt()
        {
            return new Some<FormationData>(GetCurrentFormation());
        }
    }
}
