/*
 * Attaches an aura effect to a captain unit's body. SetCaptain parents the root to the body and
 * the head and waist pieces to the body's face and waist, and points the particle emitters' shapes
 * at the body's mesh. After that the head and waist pieces are no longer children of this object,
 * so Visible and DestroyThis handle them directly. The component also toggles a charge object with
 * a fill-up sound and writes a stencil id into the aura materials.
 */
using System;
using System.Collections.Generic;
using Belretec.CharacterBody;
using Belretec.Common.Sounds.CriWare;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
    public class CaptainAura : MonoBehaviour
    {
        #region Public Fields

        public GameObject headObject;
        public GameObject waistObject;
        public List<Renderer> orderedAura = new List<Renderer>();
        public List<ParticleSystem> particles = new List<ParticleSystem>();
        public List<TransformSetter> enemyPositions = new List<TransformSetter>();
        public ManagedAudioSource fillUpAudio;

        #endregion Public Fields

        #region Public Properties

        /// <summary>
        /// Sets the head piece as well as this object, because after SetCaptain the head is
        /// parented to the face and would not follow this object's active state.
        /// </summary>
        public bool Visible
        {
            set
            {
                gameObject.SetActive(value);
                headObject.SetActive(value);
            }
        }

        #endregion Public Properties

        #region Protected Fields

        [SerializeField]
        protected GameObject chargeObject;

        #endregion Protected Fields

        #region Public Methods

        /// <summary>
        /// Destroys the head and waist pieces separately, since they were moved under the body's
        /// bones and destroying this object alone would leave them behind.
        /// </summary>
        public void DestroyThis()
        {
            GameObject.Destroy(headObject);
            GameObject.Destroy(waistObject);
            GameObject.Destroy(gameObject);
        }

        public void SetCaptain(CaptainUnitBody captainUnitBody, bool isEnemy = false)
        {
            // Passing false keeps each piece's local offset relative to its new parent instead of
            // its world position.
            this.transform.SetParent(captainUnitBody.transform, false);
            headObject.transform.SetParent(captainUnitBody.face, false);
            waistObject.transform.SetParent(captainUnitBody.waist, false);

            foreach (var particle in particles)
            {
                // The shape module is a struct that writes through to its particle system, so
                // setting fields on this local copy changes the emitter.
                var shape = particle.shape;
                // The "as" cast gives null when the body's renderer is not a SkinnedMeshRenderer.
                shape.skinnedMeshRenderer = captainUnitBody.personRenderer as SkinnedMeshRenderer;
                shape.meshMaterialIndex = captainUnitBody.bodyMaterialIndex;
            }

            // Only enemies get the fixed local poses from enemyPositions; player captains keep
            // their targets' current transforms.
            if (!isEnemy)
            {
                return;
            }

            foreach (var setter in enemyPositions)
            {
                setter.target.localPosition = setter.localPosition;
                setter.target.localEulerAngles = setter.localRotation;
            }
        }

        public void EnableCharge(bool value)
        {
            // The sound plays only when the charge object goes from inactive to active, so calling
            // with true again while it is already shown stays silent.
            if (value && !chargeObject.activeSelf)
            {
                fillUpAudio.Play();
            }
            chargeObject.SetActive(value);
        }

        /// <summary>
        /// Renderer.materials returns this renderer's own material instances, so the stencil value
        /// is written per renderer. Every material on every renderer in orderedAura gets the same
        /// id.
        /// </summary>
        public void SetStencil(int id)
        {
            foreach (var meshRenderer in orderedAura)
            {
                foreach (var baseMaterial in meshRenderer.materials)
                {
                    baseMaterial.SetFloat("_Stencil", id);
                }
            }
        }

        #endregion Public Methods

        [Serializable]
        public struct TransformSetter
        {
            #region Public Fields

            public Transform target;
            public Vector3 localPosition;
            public Vector3 localRotation;

            #endregion Public Fields
        }
    }
}
