/*
 * Holds the serialized settings for one stage area and turns them into a StageAreaSymbol.
 * CreateAreaSymbol clones the symbol prefab, places the clone under the given parent at this
 * object's local position, and hands it every setting. The Start coroutine waits until that has
 * happened and then calls RemoveFromOwner on this component.
 */
using System.Collections;
using Belretec.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Quest
{
    public class StageAreaInstantiator : MonoBehaviour
    {

        [SerializeField]
        private StageAreaSymbol stageAreaPrefab;
        [SerializeField]
        private Image linkLine;
        [SerializeField]
        private Image islandShadowImage;
        [SerializeField]
        private Sprite clearAreaLightSprite;
        [SerializeField]
        private int zoomTargetX;
        [SerializeField]
        private int zoomTargetY;
        [SerializeField]
        private RectTransform turnTime;
        [SerializeField]
        private Sprite areaCloth;
        [SerializeField]
        private long cardId;
        [SerializeField]
        private StageAreaCloseMode closeMode;
        [SerializeField]
        private GameObject iconDecoration;

        private StageAreaSymbol stageAreaSymbol;
        private bool created = false;

        public Sprite AreaCloth
        {
            get {return this.areaCloth; }
        }

        public StageAreaSymbol CreateAreaSymbol(Transform parent)
        {
            this.stageAreaSymbol = Instantiate(stageAreaPrefab);
            // The local position is set before SetParent with worldPositionStays false, so the
            // clone keeps this object's local position relative to its new parent.
            this.stageAreaSymbol.transform.localPosition = transform.localPosition;
            this.stageAreaSymbol.transform.SetParent(parent, false);
            this.stageAreaSymbol.SetStageAreaCloseMode(closeMode);
            this.stageAreaSymbol.SetCardId(cardId);
            this.stageAreaSymbol.InstantiateIconDecoration(iconDecoration);
            this.stageAreaSymbol.InitAreaCloth(areaCloth);
            this.stageAreaSymbol.InitLinkLine(linkLine);
            this.stageAreaSymbol.InitIslandShadow(islandShadowImage);
            this.stageAreaSymbol.InitClearAreaLight(clearAreaLightSprite);
            this.stageAreaSymbol.SetZoomTarget(zoomTargetX, zoomTargetY);
            this.stageAreaSymbol.InitTurnTime(turnTime);
            // Each call makes a new clone, and stageAreaSymbol keeps only the latest one.
            created = true;
            return this.stageAreaSymbol;
        }

        protected IEnumerator Start()
        {
            while (!created) yield return null;
            this.RemoveFromOwner();
        }
    }
}
