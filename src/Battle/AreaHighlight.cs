/*
 * Shows a grid of highlight cell images on a UI canvas. It tints the cells with one color, hides
 * or restores them through the canvas alpha, and enables each cell by whether its column and row
 * fall inside the field's mask rectangle. Init must run before SetEnabledCells, because that
 * method reads the field through the stored singletons. Each cell sits in two groups: the vertical
 * groups set its X flag and the horizontal groups set its Y flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
    public class AreaHighlight : MonoBehaviour
    {
        #region Public Fields

        public List<AreaHighlightCellImage> cellImages = new List<AreaHighlightCellImage>();
        public List<CellList> verticalCellGroup = new List<CellList>();
        public List<CellList> horizontalCellGroup = new List<CellList>();

        protected Singletons singletons;

        #endregion Public Fields

        #region Private Fields

        private CanvasGroup canvasGroup = null;

        /// <summary>
        /// Fetches the CanvasGroup on first access and records its alpha at that moment as the
        /// default, so the default is the alpha from before SetSilent changes anything.
        /// </summary>
        private CanvasGroup CanvasGroup
        {
            get
            {
                if(this.canvasGroup == null)
                {
                    canvasGroup = this.GetComponent<CanvasGroup>();
                    this.defaultAlpha = canvasGroup.alpha;
                }
                return this.canvasGroup;
            }
        }

        private float? defaultAlpha = null;
        /// <summary>
        /// Reads the current alpha if no default has been recorded yet; the CanvasGroup getter,
        /// which runs on that read, normally records it first.
        /// </summary>
        private float DefaultAlpha
        {
            get
            {
                if(!this.defaultAlpha.HasValue)
                {
                    this.defaultAlpha = CanvasGroup.alpha;
                }
                return this.defaultAlpha.Value;
            }
        }

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Silent sets the alpha to 0, and not silent restores the recorded default. Example: with
        /// a default of 0.8, SetSilent(true) gives 0 and SetSilent(false) gives 0.8 again. The
        /// write is skipped when the current alpha already compares equal to the target within a
        /// tolerance of 0.01.
        /// </summary>
        public void SetSilent(bool silent)
        {
            var targetAlpha = !silent ? this.DefaultAlpha : 0f;
            if(this.CanvasGroup.alpha.CompareWithTolerance(targetAlpha, 0.01f) != 0)
            {
                this.CanvasGroup.alpha = targetAlpha;
            }
        }

        public void Init(Singletons singletons)
        {
            this.singletons = singletons;
        }

        public void Init(Singletons singletons, Color color)
        {
            this.singletons = singletons;
            SetColor(color);
        }

        public void SetColor(Color color)
        {
            for (int i = 0; i < this.cellImages.Count; i++)
            {
                this.cellImages[i].color = color;
            }
        }

        public virtual void SetEnabledCells()
        {
            // The field lies on the world XZ plane, and the rect's 2D y axis stands for world z.
            var rect = singletons.field.FieldMaskRect;
            var specifiedPoint = rect.center;
            // Each group is tested once, by its first cell, so every group must hold at least one
            // cell. The rect centre's x is replaced with that cell's world x, which keeps only the
            // column position in the test.
            for(int i = 0; i < this.verticalCellGroup.Count; ++i)
            {
                var cells = this.verticalCellGroup[i].cells;
                specifiedPoint.x = cells[0].rectTransform.position.x;
                bool enabled = rect.Contains(specifiedPoint);
                cells.ForEach(cell => cell.enableX = enabled);
            }

            // Resets to the centre so the row test uses the centre x and not the last column's x.
            specifiedPoint = rect.center;
            for (int i = 0; i < this.horizontalCellGroup.Count; ++i)
            {
                var cells = this.horizontalCellGroup[i].cells;
                // Takes world z as the rect's y coordinate, matching the XZ-plane layout.
                specifiedPoint.y = cells[0].rectTransform.position.z;
                var enabled = rect.Contains(specifiedPoint);
                cells.ForEach(cell =>
                {
                    cell.enableY = enabled;
                    // ChangeEnabled runs only in this second pass, after enableY is set, so the
                    // vertical pass has to come first for both flags to be current.
                    cell.ChangeEnabled();
                });
            }
        }
        #endregion Public Methods

        #region Public Classes

        [System.Serializable]
        public class CellList
        {
            #region Public Fields

            public List<AreaHighlightCellImage> cells = new List<AreaHighlightCellImage>();

            #endregion Public Fields
        }

        #endregion Public Classes
    }
}
