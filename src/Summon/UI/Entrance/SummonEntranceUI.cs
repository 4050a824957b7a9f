/*
 * Sets up the summon entrance screen one frame after InitAsync starts. It activates the object,
 * builds the marble plate, the corner decorations and the side pillars, then initialises the type
 * buttons for the given category. isPrepared turns true only when that initialisation calls back,
 * and Show refreshes the buttons only after that. Refresh re-initialises the buttons for another
 * category and waits frame by frame until they report back.
 */
using System;
using System.Collections;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Summon.UI.Models;
using Belretec.Summon.UI.Parts;
using UnityEngine;

namespace Belretec.Summon.UI.Entrance
{
    public class SummonEntranceUI : MonoBehaviour
    {
        [SerializeField] TypeButtonManager typeButtonManager;
        [SerializeField] RectTransform     entranceCategoryPlateTransform;
        [SerializeField] RectTransform     entranceBaseTransform;

        bool isPrepared;

        public IEnumerator InitAsync(
            GachaEntranceModel model, long gachaCategoryId, Action onInitialized)
        {
            yield return null;
            LateStart(model, gachaCategoryId, onInitialized);
        }
        
        void InitUI()
        {
            var plateObject = MarblePlateInstantiater.CreatePlate(entranceCategoryPlateTransform);
            // Only the two top corners are decorated; the bottom ones are hidden.
            CornerDecorationInstantiater.CreateDecoration(plateObject.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                .HideDecoration(CornerDecoration.Corner.BottomLeft)
                .HideDecoration(CornerDecoration.Corner.BottomRight);

            var sideCardList = CommonUIInstantiater.LeftCardListPillar(entranceBaseTransform);
            // Sets each pillar's bottom offset to -10, extending it 10 units below its anchor,
            // while keeping its left offset.
            sideCardList.offsetMin = new Vector2(sideCardList.offsetMin.x, -10f);
            var sideCardList2 = CommonUIInstantiater.RightCardListPillar(entranceBaseTransform);
            sideCardList2.offsetMin = new Vector2(sideCardList2.offsetMin.x, -10f);
        }

        void LateStart(GachaEntranceModel model, long gachaCategoryId, Action onInitialized)
        {
            gameObject.SetActive(true);
            InitUI();
            typeButtonManager.Init(model, gachaCategoryId, () =>
            {
                isPrepared = true;
                onInitialized.SafeCall();
            });
        }

        public IEnumerator Refresh(long gachaCategoryId)
        {
            var finished = false;
            // The loop polls finished each frame, so the caller waits until ReInit calls back, and
            // keeps waiting if it never does.
            typeButtonManager.ReInit(gachaCategoryId,() => { finished = true; });
            while (!finished)
            {
                yield return null;
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            // Before the first Init callback, showing only activates the object.
            if (isPrepared)
            {
                typeButtonManager.Refresh();
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
