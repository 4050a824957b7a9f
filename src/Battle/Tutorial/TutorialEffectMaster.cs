/*
 * Stages the visual side of a tutorial: it dims the scene with a modal canvas, lifts chosen
 * objects above it, and shows pointers, arrows and markers. Objects are lifted by switching their
 * sorting layer through a SortingLayerChanger, and 3D objects and units are also moved toward the
 * camera. Most public methods do not act when called; they return AnimationBlock objects whose
 * closures run later inside the tutorial's animation sequence. Begin and End methods share state
 * through fields such as the reused pointer, the arrow, the recorded units and the saved animator
 * controllers, so an End expects its Begin to have run. Init must run before anything that shows
 * the modal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Battle.Tutorial {
    // チュートリアル存命中に、あらゆるオブジェクトへの一括操作をするクラス
    public class TutorialEffectMaster : MonoBehaviour {
        /// <summary>
        /// Sorting layer names passed to SortingLayerChanger.Apply. OverEmphasize is used only for
        /// the weapon target markers in BeginAttackAreaAnim; everything else uses Emphasize.
        /// </summary>
        private const string EmphasizeLayerName = "Emphasize";
        private const string OverEmphasizeLayerName = "OverEmphasize";
        /// <summary>
        /// Fraction of OriginToCamera by which the move arrow is shifted. It is 0.8 where units use
        /// 0.7, so the arrow ends up further toward the camera than the units it points between.
        /// Begin and End must use this same ratio so the shift cancels exactly.
        /// </summary>
        private const float MoveArrowDistanceRatio = 0.8f;

        /// <summary>
        /// Source of both Singletons and TutorialFactory. Both properties return null while this is
        /// unassigned, and then nearly every method here fails on its first Singletons access.
        /// </summary>
        [SerializeField]
        private TutorialController controller;

        /// <summary>
        /// Builds the pointer, arrow, weapon marker, push-limit line and the replacement animator
        /// controllers.
        /// </summary>
        [SerializeField]
        private TutorialFactoryInRelease factoryInRelease;

        /// <summary>
        /// Resources path of the touch effect prefab. It is loaded lazily on the first access to
        /// TouchEffect.
        /// </summary>
        private const string touchEffectPrefabPath = "Prefabs/Tutorial/TouchEffect";

        // エフェクト用Prefab等
        [SerializeField]
        private GameObject emphasizeModalCanvasPrefab;

        /// <summary>
        /// Instance created by Init. ShowModal and HideModal only toggle its GameObject, so they
        /// need Init to have run first.
        /// </summary>
        private Canvas emphasizeModalcanvas;

        // ユニットを強調するときに必要な情報

        private HashSet<Unit> emphasizingUnits = new HashSet<Unit>(); // 強調されているユニット

        /// <summary>
        /// Parent of the touch effect. It is also the canvas whose WorldToCanvas turns square and
        /// world positions into pointer coordinates.
        /// </summary>
        [SerializeField]
        private Canvas uiEffectCanvas;

        /// <summary>
        /// Parent of the move pointer and the weapon area marker, so their localPosition values are
        /// in this transform's space.
        /// </summary>
        [SerializeField]
        private Transform uiEffectRootTransform;

        /// <summary>
        /// Cached touch effect instance, created on the first TouchEffect access and never
        /// destroyed here.
        /// </summary>
        private GameObject touchEffect;

        /// <summary>
        /// Single pointer shared by every Create*MovePointer method. It is built once and then
        /// moved and reconfigured; HideMovePointer hides it but never destroys it.
        /// </summary>
        private MovePointer movePointer;

        /// <summary>
        /// Created on the first ShowMoveArrow and reused after that. EndSelfScriptingOperationAnim
        /// dereferences it, so that End needs its Begin to have run.
        /// </summary>
        private MoveArrow moveArrow;

        /// <summary>
        /// A new marker is made by each BeginAttackAreaAnim; EndAttackAreaAnim destroys it and sets
        /// this back to null.
        /// </summary>
        private WeaponAreaMarker weaponAreaMarker;

        /// <summary>
        /// Controller saved by BeginCaptainGUIDetailAnim and put back by
        /// OpenedCaptainGUIDetailAnim, which then clears it.
        /// </summary>
        private RuntimeAnimatorController captainGUIDetailAnimatorController;
        /// <summary>
        /// Controller saved by BeginCaptainGUIChargeAnim and put back by EndCaptainGUIChargeAnim.
        /// Keeping it separate from the detail field means the charge flow and the detail flow do
        /// not overwrite each other's saved value.
        /// </summary>
        private RuntimeAnimatorController captainGUIAnimatorController;

        /// <summary>
        /// Line created by BeginPushLimitAnim and destroyed by EndPushLimitAnim.
        /// </summary>
        private GameObject pushLimitLine;

        /// <summary>
        /// Push effects are collected here by each BeforePushAnim, and AfterPushAnim destroys every
        /// entry.
        /// </summary>
        private HashSet<GameObject> pushObjs = new HashSet<GameObject>();


        /// <summary>
        /// The five colours visited when captain panels are enabled or disabled in bulk, on both
        /// the self and the opponent side.
        /// </summary>
        private static HashSet<UnitColor> unitColors = new HashSet<UnitColor>() {
            UnitColor.Red, UnitColor.Blue, UnitColor.Green, UnitColor.Yellow, UnitColor.Cyan
        };

        /// <summary>
        /// Returns null instead of throwing when no controller is set.
        /// </summary>
        public Singletons Singletons {
            get { return controller != null ? controller.Singletons : null; }
        }

        public TutorialFactory TutorialFactory {
            get { return controller != null ? controller.tutorialFactory : null; }
        }

        // エフェクトを生成する。
        // エフェクトと言っても消えないので、どうかと思うけど
        public void Init() {
            // CreateModalCanvas reads Singletons.battleGUI, so Init has to run after the
            // controller and battle GUI exist.
            CreateModalCanvas();
            InitEffectCanvas();
        }

        private void InitEffectCanvas() {
            // Makes the effect canvas render through the main camera; the WorldToCanvas
            // conversions below are done on this canvas.
            uiEffectCanvas.worldCamera = Camera.main;
        }

        private void CreateModalCanvas() {
            var modal = Instantiate(emphasizeModalCanvasPrefab);
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position, so it fits the over-effect canvas it is placed under.
            modal.transform.SetParent(Singletons.battleGUI.overEffectCanvas.transform, false);
            // The first child is drawn first, so the modal sits behind everything else under the
            // over-effect canvas. Emphasized objects are then raised above it by their sorting
            // layer.
            modal.transform.SetAsFirstSibling();
            emphasizeModalcanvas = modal.GetComponent<Canvas>();
        }

        private void ShowModal() {
            emphasizeModalcanvas.gameObject.SetActive(true);
        }

        private void HideModal() {
            emphasizeModalcanvas.gameObject.SetActive(false);
        }

        private Captain GetSelfCaptain(UnitColor color) {
            return Singletons.players.SelfPlayer.camp.GetCaptain(color);
        }

        /// <summary>
        /// Returns whatever unit the square at loc holds. Callers use the result directly.
        /// </summary>
        private Unit GetUnitFromLocation(Square.SquareLoc loc) {
            var square = Singletons.field.GetNormalSquare(loc);
            return square.unit;
        }

        /// <summary>
        /// Adds up localPosition from the given transform upward, stopping before the first
        /// ancestor that has a Canvas or that is not a RectTransform. For example, a panel at
        /// (10,0) under a group at (100,50) under a canvas gives (110,50). Only offsets are added;
        /// scale and rotation of the parents are not applied. The starting transform is always
        /// counted, and null gives zero.
        /// </summary>
        private Vector3 GetPositionInCanvas(RectTransform rectTransform) {
            if (rectTransform == null) return Vector3.zero;

            var result = Vector3.zero;
            do {
                result += rectTransform.localPosition;
                rectTransform = rectTransform.parent as RectTransform;
            } while (rectTransform != null && rectTransform.GetComponent<Canvas>() == null);
            return result;
        }

        /// <summary>
        /// Wraps the single colour in a set so the collection overload can test it with Contains.
        /// </summary>
        private void DisableAllCaptainGUI(UnitColor enabledSelfColor) {
            var colors = new HashSet<UnitColor>();
            colors.Add(enabledSelfColor);
            DisableAllCaptainGUI(colors);
        }

        /// <summary>
        /// Opponent panels of all five colours are always disabled. Self panels are disabled unless
        /// their colour is in enabledSelfColors, and null means every self panel is disabled.
        /// Colours that are skipped are not switched on; they keep whatever state they had.
        /// </summary>
        public void DisableAllCaptainGUI(ICollection<UnitColor> enabledSelfColors = null) {
            CaptainGUI captainGui;
            foreach (UnitColor color in unitColors) {
                captainGui = Singletons.battleGUI.opponentGui.GetCaptainGUI(color);
                DisableCaptainGUI(captainGui);

                if (enabledSelfColors != null && enabledSelfColors.Contains(color)) {
                    continue;
                }

                captainGui = Singletons.battleGUI.selfGUI.GetCaptainGUI(color);
                DisableCaptainGUI(captainGui);
            }
        }

        private void DisableSelfCaptainGUI(UnitColor color) {
            var captainGui = Singletons.battleGUI.selfGUI.GetCaptainGUI(color);
            DisableCaptainGUI(captainGui);
        }

        private void DisableCaptainGUI(CaptainGUI captainGui) {
            // Only the EventTrigger is switched off, so the panel stays visible but no longer
            // responds to taps.
            captainGui.responder.EventTrigger.enabled = false;
        }

        /// <summary>
        /// Turns tapping back on for every self and opponent panel, whatever colours an earlier
        /// disable call exempted.
        /// </summary>
        public void EnableAllCaptainGUI() {
            CaptainGUI captainGui;
            foreach (UnitColor color in unitColors) {
                captainGui = Singletons.battleGUI.opponentGui.GetCaptainGUI(color);
                EnableCaptainGUI(captainGui);
                captainGui = Singletons.battleGUI.selfGUI.GetCaptainGUI(color);
                EnableCaptainGUI(captainGui);
            }
        }

        private void EnableSelfCaptainGUI(UnitColor color) {
            var captainGui = Singletons.battleGUI.selfGUI.GetCaptainGUI(color);
            EnableCaptainGUI(captainGui);
        }

        private void EnableCaptainGUI(CaptainGUI captainGui) {
            captainGui.responder.EventTrigger.enabled = true;
        }

        /// <summary>
        /// GetOrAddComponent reuses one changer per object, so repeated emphasis does not stack
        /// changers. Apply moves the object onto the given sorting layer.
        /// </summary>
        private void Emphasize(GameObject target, string layerName = EmphasizeLayerName) {
            var changer = target.GetOrAddComponent<Belretec.Tutorial.SortingLayerChanger>();
            changer.Apply(layerName);
        }

        /// <summary>
        /// Does nothing for an object that was never emphasized. Every call in this class passes
        /// false, so the changer stays attached and is reused the next time the object is
        /// emphasized.
        /// </summary>
        private void Deemphasize(GameObject target, bool needRemoveComponent = false) {
            var changer = target.GetComponent<Belretec.Tutorial.SortingLayerChanger>();
            if (changer == null) return;
            changer.Revert();
            if (needRemoveComponent) {
                target.RemoveComponents<Belretec.Tutorial.SortingLayerChanger>();
            }
        }

        /// <summary>
        /// A vector pointing back along the camera's view, as long as the camera's distance from
        /// the world origin. When the camera looks straight at the origin, this equals the camera's
        /// position: a camera at (0,10,-10) aimed at the origin gives about (0,10,-10), and a ratio
        /// of 0.7 moves an object 70% of the way toward it.
        /// </summary>
        Vector3 OriginToCamera {
            get {
                var tr = Camera.main.transform;
                var distance = tr.position.magnitude;
                return tr.rotation * new Vector3(0, 0, -distance);
            }
        }

        private void Emphasize3DObject(GameObject obj, string layerName = EmphasizeLayerName, float distanceRatio = 0.7f) {
            // The shift is added to localPosition, so calling this twice moves the object twice.
            // Each call needs exactly one matching Deemphasize3DObject with the same ratio, and
            // the camera must not move in between, or the object will not return to where it
            // started.
            obj.transform.localPosition += OriginToCamera * distanceRatio;
            Emphasize(obj, layerName);
        }

        private void Deemphasize3DObject(GameObject obj, float distanceRatio = 0.7f) {
            // Subtracts the same shift, which cancels the earlier emphasis only if the ratio and
            // OriginToCamera are unchanged.
            obj.transform.localPosition -= OriginToCamera * distanceRatio;
            Deemphasize(obj, false);
        }

        public void EmphasizeUnits(ICollection<Unit> units, string layerName = EmphasizeLayerName) {
            foreach (Unit unit in units) {
                EmphasizeUnit(unit, layerName);
            }
        }

        public void EmphasizeUnit(Unit unit, string layerName = EmphasizeLayerName, float distanceRatio = 0.7f) {
            // The offset is set rather than added, so repeated calls do not stack. It also
            // replaces any MoveUnitToBack offset on the same unit.
            unit.SetOffsetFromSquare(OriginToCamera * distanceRatio);
            Emphasize(unit.gameObject, layerName);
        }

        public void DeemphasizeUnits(ICollection<Unit> units, bool needPositionReset = true, bool needPositionResetSquare = true) {
            foreach (Unit unit in units) {
                DeemphasizeUnit(unit, needPositionReset, needPositionResetSquare);
            }
        }

        public void DeemphasizeUnit(Unit unit, bool needPositionReset = true, bool needPositionResetSquare = true) {
            // Setting the offset to zero also clears a MoveUnitToBack offset, so de-emphasizing a
            // unit that was pushed back brings it to the front as well.
            unit.SetOffsetFromSquare(Vector3.zero);
            Deemphasize(unit.gameObject, false);
        }

        private void EmphasizeSelfCaptainGUI(UnitColor color, string layerName = EmphasizeLayerName) {
            var captainGui = Singletons.battleGUI.selfGUI.GetCaptainGUI(color);
            EmphasizeCaptainGUI(captainGui, layerName);
        }

        private void EmphasizeCaptainGUI(CaptainGUI captainGUI, string layerName = EmphasizeLayerName) {
            // A panel without its own Canvas gets one here, together with a raycaster so that it
            // still receives taps.
            Canvas captainCanvas = captainGUI.GetComponent<Canvas>();

            // The added Canvas and raycaster are never removed when the panel is de-emphasized, so
            // later calls find the Canvas and skip this branch.
            if (captainCanvas == null) {
                Canvas parent = captainGUI.GetComponentInParent<Canvas>();

                captainCanvas = captainGUI.gameObject.AddComponent<Canvas>();
                captainCanvas.overrideSorting = false;
                captainCanvas.gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
            }

            Emphasize(captainGUI.gameObject, layerName);
        }

        private void DeemphasizeSelfCaptainGUI(UnitColor color) {
            var captainGui = Singletons.battleGUI.selfGUI.GetCaptainGUI(color);
            DeemphasizeCaptainGUI(captainGui);
        }

        private void DeemphasizeCaptainGUI(CaptainGUI captainGUI) {
            // Only the sorting layer is reverted; the Canvas added by EmphasizeCaptainGUI stays on
            // the panel.
            Deemphasize(captainGUI.gameObject, false);
        }

        // TouchEffectはずっと存在するので、遅延して生成する感じ
        private GameObject TouchEffect {
            // Both ShowTouchEffect and HideTouchEffect go through this property, so even hiding
            // creates the instance if it does not exist yet.
            get {
                if (touchEffect != null) return touchEffect;

                var touchEffectPrefab = Resources.Load<GameObject>(touchEffectPrefabPath);
                touchEffect = Instantiate(touchEffectPrefab);
                touchEffect.transform.SetParent(uiEffectCanvas.transform, false);
                return touchEffect;
            }
        }

        public void ShowTouchEffect() {
            TouchEffect.SetActive(true);
        }

        public void HideTouchEffect() {
            TouchEffect.SetActive(false);
        }

        public AnimationBlockLibrary.AnimationBlock BeginTouchEffectAnim() {
            // The effect is shown when the block runs, not when this method is called.
            return new AnimationBlockLibrary.SingleAnimation(ShowTouchEffect);
        }

        public AnimationBlockLibrary.AnimationBlock EndTouchEffectAnim() {
            return new AnimationBlockLibrary.SingleAnimation(HideTouchEffect);
        }

        private void CreateMovePointerDirection(Square.SquareLoc src, Square.SquareLoc dest) {
            movePointer = CreateMovePointer();

            var srcSquare = Singletons.field.GetNormalSquare(src);
            var destSquare = Singletons.field.GetNormalSquare(dest);

            // Grid distance between the squares in whole steps: from (1,2) to (3,5) it is 2 + 3 =
            // 5. ShowMove receives it together with both canvas positions.
            int fingerDistance = Mathf.Abs(src.x - dest.x) + Mathf.Abs(src.y - dest.y);
            Vector2 srcPosition = uiEffectCanvas.WorldToCanvas(srcSquare.transform.position);
            Vector2 destPosition = uiEffectCanvas.WorldToCanvas(destSquare.transform.position);

            // The pointer starts on the source square; ShowMove is handed both endpoints.
            movePointer.transform.localPosition = srcPosition;
            movePointer.ShowMove(srcPosition, destPosition, fingerDistance);
        }

        private void CreateSkillMovePointer(Square.SquareLoc caster) {
            movePointer = CreateMovePointer();

            var casterSquare = Singletons.field.GetNormalSquare(caster);
            Vector2 casterPosition = uiEffectCanvas.WorldToCanvas(casterSquare.transform.position);

            movePointer.transform.localPosition = casterPosition;
            movePointer.ShowSkill();
        }

        private void CreateGUIDetailMovePointer(UnitColor color) {
            movePointer = CreateMovePointer();

            var captainGui = Singletons.battleGUI.selfGUI.GetCaptainGUI(color);
            // The panel's position is summed up to its canvas with GetPositionInCanvas rather than
            // converted from world space.
            movePointer.transform.localPosition = GetPositionInCanvas(captainGui.transform as RectTransform);
            movePointer.ShowGUIDetail();
        }

        private void CreateSkillNameMovePointer(Vector2 position) {
            movePointer = CreateMovePointer();

            movePointer.ShowSkillName();
            // The position is applied after ShowSkillName, so the final placement is whatever
            // position the caller passed.
            movePointer.transform.localPosition = position;
        }

        private void CreateSpeedOrderMovePointer(Vector2 position) {
            movePointer = CreateMovePointer();

            movePointer.ShowSpeedOrder();
            movePointer.transform.localPosition = position;
        }

        private void CreateDecideMovePointer(Vector2 position) {
            movePointer = CreateMovePointer();

            movePointer.ShowDecide();
            movePointer.transform.localPosition = position;
        }

        private void CreateTimerMovePointer(Vector2 position) {
            movePointer = CreateMovePointer();

            movePointer.ShowTimer();
            movePointer.transform.localPosition = position;
        }

        private void CreatePushMovePointer(Vector3 position) {
            movePointer = CreateMovePointer();

            // The push counter's world position is converted into canvas space, as is done for
            // squares.
            var localPosition = uiEffectCanvas.WorldToCanvas(position);

            movePointer.transform.localPosition = localPosition;
            movePointer.ShowPush();
        }

        private MovePointer CreateMovePointer() {
            // Reuses the existing pointer, so every Create* method repositions the same object and
            // its Show* call replaces the previous mode.
            if (this.movePointer != null) return this.movePointer;

            // Only the first call reaches the factory, and it parents the new pointer under the
            // effect root without keeping its world position.
            MovePointer movePointer = factoryInRelease.MovePointer();
            movePointer.transform.SetParent(uiEffectRootTransform, false);
            this.movePointer = movePointer;
            return movePointer;
        }

        private void HideMovePointer() {
            // Does nothing when no pointer has been created yet.
            if (movePointer == null) return;
            movePointer.Hide();
        }

        private void ShowMoveArrow(Square from, Square to) {
            // The arrow is created once and then moved with SetArrow for each new pair of squares.
            if (moveArrow == null) {
                moveArrow = CreateMoveArrow();
            }

            moveArrow.SetArrow(from, to);
            moveArrow.Show();
        }

        // 矢印容器を生成する。
        private MoveArrow CreateMoveArrow() {
            return this.factoryInRelease.MoveArrow();
        }

        private void HideMoveArrow() {
            // Does nothing when no arrow has been created yet.
            if (moveArrow == null) return;
            moveArrow.Hide();
        }


        // 矢印、対象ユニット強調
        public AnimationBlockLibrary.AnimationBlock BeginSelfScriptingOperationAnim(List<Square.SquareLoc> opes) {
            // Everything runs when the block runs. opes must not be empty, because First and Last
            // throw on an empty list. The first and last locations set the pointer and arrow, and
            // every location's unit is emphasized.
            return new AnimationBlockLibrary.SingleAnimation(() => {
                this.ShowModal();

                var first = opes.First();
                var last = opes.Last();

                CreateMovePointerDirection(first, last);

                ShowMoveArrow(Singletons.field.GetNormalSquare(first), Singletons.field.GetNormalSquare(last));
                // The arrow is moved toward the camera by MoveArrowDistanceRatio; End subtracts
                // the same amount.
                Emphasize3DObject(moveArrow.gameObject, EmphasizeLayerName, MoveArrowDistanceRatio);

                foreach (var loc in opes) {
                    var unit = GetUnitFromLocation(loc);
                    EmphasizeUnit(unit);
                    // The units are recorded so that End can restore exactly these units from the
                    // set, without relying on its own argument.
                    emphasizingUnits.Add(unit);
                }
            });
        }

        // 矢印、対象ユニット強調解除
        public AnimationBlockLibrary.AnimationBlock EndSelfScriptingOperationAnim(List<Square.SquareLoc> opes) {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                // Uses the units recorded by Begin, then clears the set so the next Begin starts
                // empty.
                foreach (var unit in emphasizingUnits) {
                    DeemphasizeUnit(unit, false);
                }

                emphasizingUnits.Clear();

                // Needs moveArrow from the matching Begin. The shift is reversed before the arrow
                // is hidden, so its next use starts from its original position.
                Deemphasize3DObject(moveArrow.gameObject, MoveArrowDistanceRatio);
                HideMoveArrow();

                HideMovePointer();

                this.HideModal();
            });
        }

        // キャラクターを触る指、キャラクターを強調
        public AnimationBlockLibrary.AnimationBlock BeginAwaitSkillTapAnim(UnitColor color) {
            // Finds the captain when the block runs, lifts its unit above the modal and puts the
            // skill-tap pointer on its square.
            return new AnimationBlockLibrary.SingleAnimation(() => {
                var captain = this.GetSelfCaptain(color);

                this.ShowModal();

                EmphasizeUnit(captain.Unit);

                CreateSkillMovePointer(captain.Unit.Square.location);
            });
        }

        // キャラクターを触る指、キャラクターを強調、解除
        public AnimationBlockLibrary.AnimationBlock EndAwaitSkillTapAnim(UnitColor color) {
            // 一レイヤー下にしてるやつが 若干 miss するケースがあるっぽいので、1F遅延
            var returnValue = new AnimationBlockLibrary.SequentialAnimationCollection();
            // The wait comes first in a sequential collection, so the cleanup block below starts
            // one frame later.
            returnValue.Add(this.WaitForNextFrame());

            returnValue.Add(new AnimationBlockLibrary.SingleAnimation(() => {
                var captain = this.GetSelfCaptain(color);

                HideMovePointer();

                DeemphasizeUnit(captain.Unit);

                this.HideModal();
            }));

            return returnValue;
        }

        /// <summary>
        /// Wraps the countdown coroutine so it can be placed in an animation sequence.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock EmptyTimer(int timerCount, float during) {
            var returnValue = new AnimationBlockLibrary.SequentialAnimationCollection();
            returnValue.Add(this.CoroutineAnimation(EmptyTimerCR(timerCount, during)));

            return returnValue;
        }

        // タイマーを空にする（実際は、ただカウントダウンするだけ）
        IEnumerator EmptyTimerCR(int timerCount, float during) {
            // Example: timerCount 3 over 3 seconds gives one-second steps. The circle drains from
            // 1 to 0. The counter shows 2 once t passes 1 and 1 once t passes 2; after the loop it
            // is set to 0, and then one more step is waited. The counter is not set at the start.
            float t = 0;
            float countDownTime = during / timerCount;
            int nextCount = timerCount - 1;

            while (t < during) {
                Singletons.battleGUI.battleTimer.CircleMeter.fillAmount = 1 - t / during;
                // The inner loop catches up when one long frame passes several thresholds. Because
                // the outer loop stops before t reaches during, the last threshold is never
                // reached here; the final 0 is set after the loop.
                while (t > (timerCount - nextCount) * countDownTime) {
                    Singletons.battleGUI.battleTimer.CounterValue = nextCount;
                    nextCount--;
                }

                // The frame is yielded before t grows, so the first frame draws a full circle.
                yield return null;
                t += Time.deltaTime;
            }

            Singletons.battleGUI.battleTimer.CircleMeter.fillAmount = 0;
            Singletons.battleGUI.battleTimer.CounterValue = 0;
            // Holds for one step after the timer shows zero before the coroutine finishes.
            yield return new WaitForSeconds(countDownTime);
        }

        // 決定ボタンを触る指
        public void BeginWaitingDecideAnim() {
            // The button's own localPosition is used as-is for the pointer's position under the
            // effect root. This is a plain method call, not an AnimationBlock, so it acts
            // immediately.
            CreateDecideMovePointer(
              Singletons.battleGUI.decideButton.transform.localPosition);
        }

        // 指を消す
        public void EndWaitingDecideAnim() {
            HideMovePointer();
        }

        // ユニットをカメラの逆側にもっていって、全部強調する毎に恐ろしいことになる深度バグを回避する
        private void MoveUnitToBack(Unit unit) {
            // Uses the full negative offset, placing the unit as far behind the origin as the
            // camera is in front of it. Because the offset is set, a later EmphasizeUnit or
            // DeemphasizeUnit on the same unit replaces it.
            unit.SetOffsetFromSquare(-OriginToCamera);
        }

        // 戻す
        private void MoveUnitToFront(Unit unit) {
            unit.SetOffsetFromSquare(Vector3.zero);
        }

        // 説明に関係しないユニットをBackする
        public AnimationBlockLibrary.AnimationBlock BeginNonDisplayUnitsAnim(ICollection<Unit> units) {
            // Moves the given units when the block runs. EndNonDisplayUnitsAnim must receive the
            // same units to bring them back.
            return new AnimationBlockLibrary.SingleAnimation(() => {
                foreach (var unit in units) {
                    MoveUnitToBack(unit);
                }
            });
        }

        // 説明に関係しないユニットを戻す
        public AnimationBlockLibrary.AnimationBlock EndNonDisplayUnitsAnim(ICollection<Unit> units) {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                foreach (var unit in units) {
                    MoveUnitToFront(unit);
                }
            });
        }

        // 自軍以外のユニットをBackする
        public AnimationBlockLibrary.AnimationBlock BeginSelfRegionAnim() {
            // Pushes back the unit of every normal square not owned by the self player; End runs
            // the same filter to bring those units forward.
            return new AnimationBlockLibrary.SingleAnimation(() => {
                foreach (var square in Singletons.field.AllNormalSquares) {
                    if (square.Owner == Singletons.players.SelfPlayer) continue;
                    MoveUnitToBack(square.unit);
                }
            });
        }

        // 自軍以外のユニットを戻す
        public AnimationBlockLibrary.AnimationBlock EndSelfRegionAnim() {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                foreach (var square in Singletons.field.AllNormalSquares) {
                    if (square.Owner == Singletons.players.SelfPlayer) continue;
                    MoveUnitToFront(square.unit);
                }
            });
        }

        // キャプテン以外のユニットをBackする
        public AnimationBlockLibrary.AnimationBlock BeginOnlyCaptainAnim() {
            // Reads square.unit on every normal square, so it expects each square to hold a unit.
            // Captain units are left in place.
            return new AnimationBlockLibrary.SingleAnimation(() => {
                foreach (var square in Singletons.field.AllNormalSquares) {
                    if (square.unit.IsCaptainUnit) continue;
                    MoveUnitToBack(square.unit);
                }
            });
        }

        // キャプテン以外のユニットを戻す。
        public AnimationBlockLibrary.AnimationBlock EndOnlyCaptainAnim() {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                foreach (var square in Singletons.field.AllNormalSquares) {
                    if (square.unit.IsCaptainUnit) continue;
                    MoveUnitToFront(square.unit);
                }
            });
        }

        // ユニットを強調
        public AnimationBlockLibrary.AnimationBlock BeginUnitsEmphasize(ICollection<Unit> units) {
            // The modal is shown before the units are lifted above it, and both happen in one
            // block.
            return new AnimationBlockLibrary.SingleAnimation(() => {
                ShowModal();
                EmphasizeUnits(units);
            });
        }

        // ユニット強調解除
        public AnimationBlockLibrary.AnimationBlock EndUnitsEmphasize(ICollection<Unit> units) {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                DeemphasizeUnits(units);
                HideModal();
            });
        }

        // タイマーを指す指
        public AnimationBlockLibrary.AnimationBlock BeginTimerExplanationAnim() {
            // The pointer goes to the centre of the timer's circle meter, measured in the root
            // canvas.
            return new AnimationBlockLibrary.SingleAnimation(() => {
                CreateTimerMovePointer(
                  UIUtility.ComputeRectInRootCanvas(Singletons.battleGUI.battleTimer.CircleMeter.transform as RectTransform).center);
            });
        }

        // 指を消す
        public AnimationBlockLibrary.AnimationBlock EndTimerExplanationAnim() {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                HideMovePointer();
            });
        }

        // 攻撃予想範囲の説明
        public AnimationBlockLibrary.AnimationBlock BeginAttackAreaAnim(UnitColor color) {
            // The captain, weapon and pivot square are taken when this method is called, not when
            // the block runs, so they reflect the board at build time.
            var captainUnit = GetSelfCaptain(color).Unit;
            var weapon = captainUnit.weapon;
            var pivotSquare = captainUnit.Square;

            AnimationBlockLibrary.ParallelAnimationCollection returnValue = new AnimationBlockLibrary.ParallelAnimationCollection();

            // Each part is added to a ParallelAnimationCollection: the modal, the weapon's own
            // highlight, the terrain and marker emphasis, the area marker, and the unit emphasis.
            returnValue.Add(ShowModal);

            returnValue.Add(weapon.HighlightAttackArea(true));

            returnValue.Add(() => {
                // Looks up the scene's BattleTerrain each time the block runs instead of keeping a
                // reference.
                BattleTerrain terrain = UnityEngine.Object.FindObjectOfType<BattleTerrain>();
                // 形状地面も強調
                Emphasize(terrain.attackArea.gameObject);

                // 力ーソルの色も強調
                foreach (var target in weapon.targetMarkers) {
                    // 射程表示には一切触らない
                    if (target.GetComponent<AreaHighlight>() != null) continue;
                    // Markers go to the OverEmphasize layer and move by the default 0.7 ratio;
                    // EndAttackAreaAnim skips the same AreaHighlight markers and reverses them
                    // with the same default.
                    Emphasize3DObject(target, OverEmphasizeLayerName);
                }
            });

            returnValue.Add(() => {
                Vector2 pivot = uiEffectCanvas.WorldToCanvas(pivotSquare.transform.position);
                // A fresh marker is made on each Begin, so a second Begin before End would replace
                // the reference to the first marker.
                weaponAreaMarker = factoryInRelease.WeaponAreaMarker();
                weaponAreaMarker.transform.SetParent(uiEffectRootTransform, false);
                weaponAreaMarker.transform.localPosition = pivot;
                weaponAreaMarker.Show(weapon.GetWeaponType());
            });

            // The target units are worked out now, when the method is called; they are only
            // emphasized when the block runs.
            returnValue.Add(EmphasizeAttackAreaUnits(captainUnit, weapon));

            return returnValue;
        }

        // 攻撃予想範囲の説明、終了
        public AnimationBlockLibrary.AnimationBlock EndAttackAreaAnim(UnitColor color) {
            // Mirrors BeginAttackAreaAnim, and expects weaponAreaMarker to have been set by it.
            var captainUnit = GetSelfCaptain(color).Unit;
            var weapon = captainUnit.weapon;

            AnimationBlockLibrary.ParallelAnimationCollection returnValue = new AnimationBlockLibrary.ParallelAnimationCollection();

            returnValue.Add(DeemphasizeAttackAreaUnits(captainUnit, weapon));

            returnValue.Add(() => {
                // The marker is hidden, destroyed and then cleared, so a later Begin creates a new
                // one.
                weaponAreaMarker.Hide();
                UnityEngine.Object.Destroy(weaponAreaMarker.gameObject);
                weaponAreaMarker = null;
            });

            returnValue.Add(() => {
                BattleTerrain terrain = UnityEngine.Object.FindObjectOfType<BattleTerrain>();
                // 形状地面の強調解除
                Deemphasize(terrain.attackArea.gameObject);

                // 力ーソルの強調解除
                foreach (var target in weapon.targetMarkers) {
                    if (target.GetComponent<AreaHighlight>() != null) continue;
                    Deemphasize3DObject(target);
                }
            });

            returnValue.Add(weapon.HighlightAttackAreaOff());

            returnValue.Add(HideModal);

            return returnValue;
        }

        // 相手にダメージ与える可能性のあるユニットを強調する。
        // ダメージ与えない可能性も含む。
        private AnimationBlockLibrary.AnimationBlock EmphasizeAttackAreaUnits(Unit attackUnit, Weapon weapon) {
            // The attacker is always included. Each shape offset is applied to the attacker's
            // square: from (2,3), an offset of (0,1) gives (2,4). Squares off the field, squares
            // owned by the attacker's side, and, for a bow, squares whose unit is not a captain
            // are skipped. The HashSet removes duplicates, and enemy squares are expected to hold
            // a unit.
            var targetUnits = new HashSet<Unit>() {attackUnit};

            foreach (Square.SquareLoc loc in weapon.GetRawShapeSquares()) {
                Square square = Singletons.field.GetNormalSquare(attackUnit.Square.location.x + loc.x, attackUnit.Square.location.y + loc.y);
                if (square == null
                    || square.Owner == attackUnit.Owner
                    || (weapon.GetWeaponType() == WeaponType.Bow && !square.unit.IsCaptainUnit)) {
                    continue;
                }

                targetUnits.Add(square.unit);
            }

            return new AnimationBlockLibrary.SingleAnimation(() => {
                EmphasizeUnits(targetUnits);
            });
        }

        // 強調を解除する。
        private AnimationBlockLibrary.AnimationBlock DeemphasizeAttackAreaUnits(Unit attackUnit, Weapon weapon) {
            // Recomputes the same set instead of reusing Begin's. If units or the captain move
            // between Begin and End, the two sets can differ.
            var targetUnits = new HashSet<Unit>() {attackUnit};

            foreach (Square.SquareLoc loc in weapon.GetRawShapeSquares()) {
                Square square = Singletons.field.GetNormalSquare(attackUnit.Square.location.x + loc.x, attackUnit.Square.location.y + loc.y);
                if (square == null
                    || square.Owner == attackUnit.Owner
                    || (weapon.GetWeaponType() == WeaponType.Bow && !square.unit.IsCaptainUnit)) {
                    continue;
                }

                targetUnits.Add(square.unit);
            }

            return new AnimationBlockLibrary.SingleAnimation(() => {
                DeemphasizeUnits(targetUnits, needPositionResetSquare: false);
            });
        }

        // 順番入れ替えGUIを前に出し、指を表示する。
        public AnimationBlockLibrary.AnimationBlock BeginSpeedOrderAnim() {
            // The order panel is lifted above the modal; AfterSpeedOrderTalkAnim adds the pointer
            // later.
            return new AnimationBlockLibrary.SingleAnimation(() => {
                ShowModal();
                Emphasize(Singletons.battleGUI.captainOrdering.gameObject);
            });
        }

        public AnimationBlockLibrary.AnimationBlock AfterSpeedOrderTalkAnim() {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                // The panel's own localPosition is used directly as the pointer's position.
                CreateSpeedOrderMovePointer(
                  Singletons.battleGUI.captainOrdering.transform.localPosition);
            });
        }

        // 強調を解除する。
        public AnimationBlockLibrary.AnimationBlock EndSpeedOrderAnim() {
            // Reverts the panel's layer, hides the shared pointer and removes the modal.
            return new AnimationBlockLibrary.SingleAnimation(() => {
                Deemphasize(Singletons.battleGUI.captainOrdering.gameObject);
                HideMovePointer();
                HideModal();
            });
        }

        // 押し出し表示エフェクトのタップ位置に指を表示する。
        public AnimationBlockLibrary.AnimationBlock BeginPushFlagAnim() {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                // Puts the push pointer over the push counter, converting its world position to
                // canvas space.
                CreatePushMovePointer(Singletons.pushPowerCounter.transform.position);
            });
        }

        // 指を消す
        public AnimationBlockLibrary.AnimationBlock EndPushFlagAnim() {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                HideMovePointer();
            });
        }


        // 駒詳細指し
        public AnimationBlockLibrary.AnimationBlock BeginCaptainGUIDetailAnim(UnitColor color) {
            // Saves the panel's current controller before swapping in the detail one.
            // OpenedCaptainGUIDetailAnim must follow to put it back; otherwise the panel keeps the
            // tutorial controller. The panel is made tappable here.
            AnimationBlockLibrary.SequentialAnimationCollection returnValue = new AnimationBlockLibrary.SequentialAnimationCollection();
            returnValue.Add(() => {
                var captain = this.Singletons.battleGUI.selfGUI.GetCaptainGUI(color);

                ShowModal();
                EmphasizeCaptainGUI(captain, TutorialEffectMaster.EmphasizeLayerName);
                CreateGUIDetailMovePointer(color);
                EnableSelfCaptainGUI(color);

                var animator = captain.animatorHelper.animator;
                captainGUIDetailAnimatorController = animator.runtimeAnimatorController;
                animator.runtimeAnimatorController = factoryInRelease.CaptainGUIDetailController();
            });

            return returnValue;
        }

        // 駒詳細が出た後の指し
        public AnimationBlockLibrary.AnimationBlock OpenedCaptainGUIDetailAnim(UnitColor color) {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                var captain = this.Singletons.battleGUI.selfGUI.GetCaptainGUI(color);

                var animator = captain.animatorHelper.animator;
                // Restores the controller saved by Begin, then clears the field, so running this a
                // second time would assign null.
                animator.runtimeAnimatorController = captainGUIDetailAnimatorController;
                captainGUIDetailAnimatorController = null;

                // Tapping is turned off again once the detail is open.
                DisableSelfCaptainGUI(color);

                HideMovePointer();
                // The same pointer is reused and placed at the origin of the effect root.
                CreateSkillNameMovePointer(Vector2.zero);
            });
        }

        // 駒詳細指し終了
        public AnimationBlockLibrary.AnimationBlock EndCaptainGUIDetailAnim(UnitColor color) {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                HideMovePointer();
                // The Canvas and raycaster added on emphasis stay on the panel.
                DeemphasizeSelfCaptainGUI(color);
                HideModal();
            });
        }


        // 覚醒ゲージ溜まる
        public AnimationBlockLibrary.AnimationBlock BeginCaptainChargeAnim(UnitColor color) {
            // Combines the panel part and the unit-base part into one ParallelAnimationCollection.
            var returnValue = new AnimationBlockLibrary.ParallelAnimationCollection();

            returnValue.Add(BeginCaptainGUIChargeAnim(color));
            returnValue.Add(BeginCaptainBaseChargeAnim(color));

            return returnValue;
        }

        // 覚醒ゲージ戻りみたいな
        public AnimationBlockLibrary.AnimationBlock EndCaptainChargeAnim(UnitColor color) {
            // Reverses both parts of BeginCaptainChargeAnim.
            var returnValue = new AnimationBlockLibrary.ParallelAnimationCollection();

            returnValue.Add(EndCaptainGUIChargeAnim(color));
            returnValue.Add(EndCaptainBaseChargeAnim(color));

            return returnValue;
        }

        // キャプテンGUIで実際に溜まったときのやつ
        public AnimationBlockLibrary.AnimationBlock ChargedCaptainGUIAnim(UnitColor color) {
            // Returns the panel's own charge animation block.
            return Singletons.battleGUI.selfGUI.GetCaptainGUI(color).SkillCharged();
        }

        // キャプテンGUIでタップされたときのやつ
        public AnimationBlockLibrary.AnimationBlock TapedSkillReadyGUIAnim(UnitColor color) {
            // Returns the panel's own tap animation block.
            return Singletons.battleGUI.selfGUI.GetCaptainGUI(color).SkillTapped();
        }

        /// <summary>
        /// Switches the panel's main skill Animator off and on again within one block run.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock ResetSkillChargeGUIAnim(UnitColor color) {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                var animator = Singletons.battleGUI.selfGUI.GetCaptainGUI(color).mainSkillAnimator;
                animator.animator.enabled = false;
                animator.animator.enabled = true;
            });
        }

        private AnimationBlockLibrary.AnimationBlock BeginCaptainGUIChargeAnim(UnitColor color) {
            AnimationBlockLibrary.SequentialAnimationCollection returnValue = new AnimationBlockLibrary.SequentialAnimationCollection();
            returnValue.Add(() => {
                var captain = Singletons.battleGUI.selfGUI.GetCaptainGUI(color);
                
                var animator = captain.animatorHelper.animator;
                // Saves the current controller for EndCaptainGUIChargeAnim. The field is not
                // cleared afterwards.
                captainGUIAnimatorController = animator.runtimeAnimatorController;
                animator.runtimeAnimatorController = factoryInRelease.CaptainGUIChargeController();
                
                Emphasize(captain.gameObject, EmphasizeLayerName);
            });

            return returnValue;
        }

        /// <summary>
        /// Puts back the saved controller and drops the panel's emphasis.
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock EndCaptainGUIChargeAnim(UnitColor color) {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                var captain = Singletons.battleGUI.selfGUI.GetCaptainGUI(color);
                
                var animator = captain.animatorHelper.animator;
                animator.runtimeAnimatorController = captainGUIAnimatorController; 
             
                Deemphasize(captain.gameObject);
            });
        }

        private AnimationBlockLibrary.AnimationBlock BeginCaptainBaseChargeAnim(UnitColor color) {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                var captain = GetSelfCaptain(color).Unit;
                UnitBase unitBase = captain.UnitBase;

                // GetOrAddComponent adds an Animator to the unit base if it has none, and then the
                // charge controller is assigned to it.
                Animator animator = unitBase.GetOrAddComponent<Animator>();
                animator.runtimeAnimatorController = factoryInRelease.CaptainUnitStatusBaseChargeController();
                
                EmphasizeUnit(captain);
            });
        }

        /// <summary>
        /// RemoveComponents strips the Animator from the unit base, and DeemphasizeUnit sets the
        /// captain's offset back to zero.
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock EndCaptainBaseChargeAnim(UnitColor color) {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                var captain = GetSelfCaptain(color).Unit;
                UnitBase unitBase = captain.UnitBase;

                unitBase.RemoveComponents<Animator>();

                DeemphasizeUnit(captain);
            });

        }

        // 最前線を強調
        public AnimationBlockLibrary.AnimationBlock BeginPushLimitAnim() {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                // The line is placed at the field's local origin, so its position follows the
                // field transform.
                pushLimitLine = factoryInRelease.PushLimitLine();
                pushLimitLine.transform.SetParent(Singletons.field.transform, false);
                pushLimitLine.transform.localPosition = Vector3.zero;
            });
        }

        // 最前線強調解除
        public AnimationBlockLibrary.AnimationBlock EndPushLimitAnim() {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                // Destroys the line created by BeginPushLimitAnim and clears the field.
                UnityEngine.Object.Destroy(pushLimitLine);
                pushLimitLine = null;
            });
        }

        // 最前線を強調
        public AnimationBlockLibrary.AnimationBlock BeginEmphasizeFrontLineAnim() {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                // Lifts the marker of each column from 0 to Width-1, then shows the modal behind
                // them.
                for (int i = 0; i < Singletons.field.Width; i++) {
                    Emphasize(Singletons.field.GetMarker(i), EmphasizeLayerName);
                }
                ShowModal();
            });
        }

        // 最前線強調解除
        public AnimationBlockLibrary.AnimationBlock EndEmphasizeFrontLineAnim() {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                // The modal is hidden first, then each column marker is reverted.
                HideModal();
                for (int i = 0; i < Singletons.field.Width; i++) {
                    Deemphasize(Singletons.field.GetMarker(i));
                }
            });
        }

        // 押し出し力を飛ばす

        public AnimationBlockLibrary.AnimationBlock BeforePushAnim(int column) {
            // Uses the controller's TutorialFactory rather than factoryInRelease. The effect takes
            // the column marker's position and the rotation of the first alive self captain's
            // skill transform. First throws if no self captain is alive.
            return new AnimationBlockLibrary.SingleAnimation(() => {
                var pushObj = TutorialFactory.PushEffect();
                pushObj.transform.position = Singletons.field.GetMarker(column).transform.position;
                pushObj.transform.rotation = Singletons.players.SelfPlayer.camp.GetAllAliveCaptains().First().TransformForSkill.rotation;
                pushObjs.Add(pushObj);
            });
        }

        /// <summary>
        /// Destroys every push effect collected by BeforePushAnim.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock AfterPushAnim() {
            return new AnimationBlockLibrary.SingleAnimation(() => {
                foreach (var pushObj in pushObjs) {
                    Destroy(pushObj);
                }
            });
        }
    }
}
