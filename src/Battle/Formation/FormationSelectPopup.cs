/*
 * Modal popup that lists owned formations as buttons and reports the one the user picks. Open
 * pushes the canvas and copies the owner's tap handler, current formation and optional save
 * coroutine into it. Start builds the window, then runs two steps in sequence: first it refreshes
 * the owned-formation cache into the formations list, then it fills up to four slots with buttons.
 * A button click plays the OKSEPath sound, waits for the save coroutine if one is set, passes the
 * formation to the tap handler and closes the canvas.
 */
using Belretec.Common.Storage;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network.API.Models.Responses;
using System.Linq;
using System;
using System.Collections;
using Belretec.Common.Cache;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Constants;
using UnityEngine;

namespace Belretec.Battle.Formation
{
    public class FormationSelectPopup : UICanvasBehaviour
    {
        // インスペクタから操作するUI群
        [SerializeField]
        protected RectTransform windowParentTransform;
        [SerializeField]
        protected RectTransform innerWindowParentTransform;
        [SerializeField]
        protected RectTransform formationTransform1;
        [SerializeField]
        protected RectTransform formationTransform2;
        [SerializeField]
        protected RectTransform formationTransform3;
        [SerializeField]
        protected RectTransform formationTransform4;
        [SerializeField]
        protected FormationButton formationButtonPrefab;

        /// <summary>
        /// Starts as the empty event, and SetTapAction replaces null with it, so SelectFormation
        /// always has something to call.
        /// </summary>
        private Action<FormationData> tapAction = GlobalEvent<FormationData>.EmptyEvent;

        /// <summary>
        /// Assigned only inside Sync's cache callback, so it is null until that step has run.
        /// </summary>
        private List<FormationData> formations;
        /// <summary>
        /// Set from the owner in Open; while it is null, no button is marked selected.
        /// </summary>
        private FormationData currentFormation;
        /// <summary>
        /// Set only when the owner implements IFormationOwnerWithSave; null means a click selects
        /// without saving.
        /// </summary>
        private Func<FormationData, IEnumerator> SaveAction;


        // 通常はプレハブでないと動かない決まり
        public override bool IsPrefab
        {
            get { return true; }
        }
        public override bool IsModal
        {
            get { return true; }
        }

        /// <summary>
        /// Without an owner, the popup keeps its defaults: an empty tap action, no current
        /// formation and no save step. Unity calls Start after this method returns, so these
        /// setters are in place before the buttons are built.
        /// </summary>
        public static void Open(UnityEngine.SceneManagement.Scene scene, IFormationOwner owner = null)
        {
            var popup = CanvasStack.GetInstance(scene).OpenCanvasByDirName<FormationSelectPopup>("Battle/Formation/Canvas/");

            if (owner != null)
            {
                popup.SetTapAction(owner.OnTap);
                owner.CurrentFormationOpt().Foreach((formation) => { popup.SetCurrentFormation(formation); });
                if (owner is IFormationOwnerWithSave hasSave)
                {
                    popup.SetSaveAction(hasSave.SaveFormation);
                }
            }
        }

        // Use this for initialization
        protected void Start()
        {
            WindowInstantiater.CreateWindow(windowParentTransform, OnClose, "陣形選択");
            InnerWindowInstantiater.CreateWindow(innerWindowParentTransform);
            var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
            // Order matters: the button step reads formations, which Sync fills, and the
            // sequential collection starts that step only after Sync completes.
            anim.Add(Sync());
            anim.Add(CreateFormationButtonsAnim());
            anim.Execute(null);
        }

        //---action setter
        private void SetTapAction(Action<FormationData> action)
        {
            tapAction = action ?? GlobalEvent<FormationData>.EmptyEvent;
        }

        //---current setter
        private void SetCurrentFormation(FormationData formation)
        {
            currentFormation = formation;
        }

        //---save action
        private void SetSaveAction(Func<FormationData, IEnumerator> saveAction)
        {
            SaveAction = saveAction;
        }

        //---Animation
        private AnimationBlockLibrary.AnimationBlock Sync()
        {
            return this.CoroutineAnimation(OwnedFormationsCache.Instance.UpdateCache((OwnedFormationsResponseInfo info) => {
                var dic = FormationStorage.Instance.GetAllDataDictionary();
                // Ids with no entry in the storage dictionary become null and are dropped. For
                // example, ids [1, 9, 3] with no data for 9 give [data 1, data 3], in the order of
                // formationIds.
                formations = info.formationIds.Select(id => dic.GetValueOrDefault(id)).Where(i => i != null).ToList();
            }));
        }

        private AnimationBlockLibrary.AnimationBlock CreateFormationButtonsAnim()
        {
            return new AnimationBlockLibrary.SingleAnimation((callback) =>
            {
                var anim = new AnimationBlockLibrary.ParallelAnimationCollection();
                // There are four slots. With two formations, slots one and two get buttons and the
                // others stay empty; any formation after the fourth is not shown. The parallel
                // collection calls back once every button animation is done.
                if (formations.Count > 0) { anim.Add(CreateFormationButton(formationTransform1, formations[0])); }
                if (formations.Count > 1) { anim.Add(CreateFormationButton(formationTransform2, formations[1])); }
                if (formations.Count > 2) { anim.Add(CreateFormationButton(formationTransform3, formations[2])); }
                if (formations.Count > 3) { anim.Add(CreateFormationButton(formationTransform4, formations[3])); }
                anim.Execute(callback);
            });
        }

        private AnimationBlockLibrary.AnimationBlock CreateFormationButton(RectTransform rectTransform, FormationData formation)
        {
            //　FormationButtonを継承したオブジェクトを配置
            var formationButton = GameObject.Instantiate(formationButtonPrefab);
            if (formationButton == null)  
            {
                UnityEngine.Debug.LogError("cannot instantiate formation button prefab");
                // A failed instantiation returns an empty animation, so the parallel collection
                // can still finish.
                return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
            }
            formationButton.SetParent(rectTransform);
            formationButton.transform.localPosition = UnityEngine.Vector3.zero;
            formationButton.transform.localScale = UnityEngine.Vector3.one;

            if (currentFormation != null)
            {
                // Compared by id, so a different instance of the same formation still counts as
                // selected.
                formationButton.SetSelected(currentFormation.id == formation.id);
            }

            return formationButton.Init(formation, (fm) =>
            {
                ISoundPlayableExtension.Play(SoundConst.OKSEPath);
                if (SaveAction != null)
                {
                    StartCoroutine(SelectFormationWithSave(formation));
                }
                else
                {
                    SelectFormation(formation);
                }
            });
        }

        private IEnumerator SelectFormationWithSave(FormationData formation)
        {
            // Waits for the whole save coroutine before reporting the choice and closing; a save
            // that never ends leaves the popup open.
            yield return StartCoroutine(SaveAction(formation));
            SelectFormation(formation);
        }

        private void SelectFormation(FormationData formation)
        {
            tapAction.SafeCall(formation);
            CanvasStack.GetInstance(this.gameObject.scene).CloseCanvas();
        }

        private void OnClose()
        {
            CanvasStack.GetInstance(this.gameObject.scene).CloseCanvas();
        }
    }
}
