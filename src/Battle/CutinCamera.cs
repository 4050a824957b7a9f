/*
 * Drives the camera used for cut-in shots and renders it into an off-screen texture that is as
 * tall as the screen and 0.65 times that height wide. InitCamera must run first, because it
 * supplies the captain collection and resolves the hide layer that RunCamera relies on. RunCamera
 * snaps to the target unit's pose, picks the background colour for the side, sets the animator's
 * IsSelf flag and moves captains behind the camera onto the hide layer.
 */
using System.Collections.Generic;

using UnityEngine;

using Belretec.Battle;

namespace Belretec.Battle
{
    public class CutinCamera : MonoBehaviour
    {
        [SerializeField]
        private Camera cutInCamera;

        [SerializeField]
        private Unit target;
        [SerializeField]
        private bool isSelf;

        [SerializeField]
        private Animator animator;

        [SerializeField]
        private Color selfCutinBackColor;
        [SerializeField]
        private Color enemyCutinBackColor;

        private const string HideCutInLayerName = "BattleHideCutIn";
        private const int DefaultLayer = 0;

        /// <summary>
        /// Set in InitCamera; until then it is 0, so hidden captains would land on the default
        /// layer.
        /// </summary>
        private int hideLayer;
        private ICollection<Captain> captains;

        public RenderTexture TargetRenderer
        {
            get { return cutInCamera.targetTexture; }
        }

        public void InitCamera(ICollection<Captain> units)
        {
            captains = units;
            InitRenderTexture();

            hideLayer = LayerMask.NameToLayer(HideCutInLayerName);
        }

        /// <summary>
        /// For example, a 1080-pixel-high screen gives a 702x1080 texture, since the cast truncates
        /// 702.0.
        /// </summary>
        private RenderTexture CreateRenderTexture()
        {
            int height = Screen.height;
            int width = (int)(Screen.height * textureWidthFraction);
            var texture = new RenderTexture(width, height, 32, RenderTextureFormat.RGB565);
            return texture;
        }

        /// <summary>
        /// A texture is only created when none is assigned, so repeated calls keep the first one;
        /// the object is deactivated only on that first creation.
        /// </summary>
        public void InitRenderTexture()
        {
            if (TargetRenderer != null)
                return;

            var texture = CreateRenderTexture();
            cutInCamera.targetTexture = texture;
            gameObject.SetActive(false);
        }

        public void RunCamera(Unit target, bool isSelf)
        {
            this.target = target;

            transform.position = target.transform.position;
            transform.rotation = target.transform.rotation;

            this.isSelf = isSelf;
            cutInCamera.backgroundColor = isSelf ? selfCutinBackColor : enemyCutinBackColor;
            HideBackCaptains();
            animator.SetBool("IsSelf", isSelf);
        }

        /// <summary>
        /// Replays the last target and side; with no stored target it only makes sure the texture
        /// exists.
        /// </summary>
        public void RunCamera()
        {
            InitRenderTexture();
            if (target != null)
                RunCamera(target, isSelf);
        }

        protected void HideBackCaptains()
        {
            foreach (var captain in captains)
            {
                // Layer 0 matches DefaultLayer, so every captain not behind the camera is made
                // visible again, undoing any hide from an earlier call.
                int layer = 0;
                if (TargetIsBackFromCamera(captain))
                    layer = hideLayer;
                
                captain.Unit.gameObject.SetLayerRecursively(layer);
            }
        }

        /// <summary>
        /// Which side counts as behind flips with isSelf: for the own side a larger z than the
        /// camera's, for the enemy a smaller one. A captain at exactly the camera's z is never
        /// hidden.
        /// </summary>
        protected bool TargetIsBackFromCamera(Captain captain)
        {
            if (isSelf)
            {
                var unitPos = captain.Unit.transform.position;
                return (unitPos.z > transform.position.z);
            }
            else
            {
                var unitPos = captain.Unit.transform.position;
                return (unitPos.z < transform.position.z);
            }
        }

        private float textureWidthFraction = 0.65f;
    }
}
