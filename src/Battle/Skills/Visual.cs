/*
 * Base classes for skill visuals. The plain Visual ties a component to its owning skill and
 * reaches shared battle objects through that skill's Singletons, so caster must be set before any
 * member that uses them. The generic layer adds the area highlight lifecycle: InitHighlight
 * creates a hidden cached instance, subclasses show it, and HighlightSkillAreaOff hides it again.
 * It also adds the battle light highlight as animation blocks. Subclasses supply how the area is
 * highlighted and the visual itself.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using AnimationBlockLibrary;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public abstract class Visual : MonoBehaviour
    {
        // The skill this visual belongs to
        public Skill caster;

        public Singletons Singletons
        {
            get
            {
                return caster.Singletons;
            }
        }

        protected Field Field
        {
            get
            {
                return Singletons.field;
            }
        }
    }

    public abstract class Visual<TShapeResponse, TLogicResponse> : Visual
        where TShapeResponse : ShapeResponse
        where TLogicResponse : LogicResponse
    {
        [SerializeField]
        protected AreaHighlight highlightAreaPrefab;
        [SerializeField]
        protected ColorFactory.SkillAreaColor highlightAreaColor;

        /// <summary>
        /// Null until InitHighlight runs, and it stays null when no prefab is assigned. The
        /// subclasses shown treat null as having no highlight.
        /// </summary>
        protected AreaHighlight highlightAreaCache = null;

        /// <summary>
        /// Every object in this list is destroyed, and the list cleared, when HighlightSkillAreaOff
        /// runs.
        /// </summary>
        protected List<GameObject> highlightMarkers = new List<GameObject>();

        public virtual void InitHighlight()
        {
            if (highlightAreaPrefab != null)
            {
                highlightAreaCache = Instantiate(highlightAreaPrefab);

                // The serialized color choice is resolved to an actual color once, when the
                // highlight is created.
                Color highlightColor = Factories.Instance.colors.GetSkillAreaColor(highlightAreaColor);

                highlightAreaCache.Init(Singletons, highlightColor);

                highlightAreaCache.gameObject.SetActive(false);
            }
        }

        public abstract AnimationBlock HighlightSkillArea(TShapeResponse shapeResponse, TLogicResponse logic);

        public virtual AnimationBlock HighlightSkillAreaOff()
        {
            return new SingleAnimation(() =>
            {
                foreach (GameObject highlightMarker in this.highlightMarkers)
                {
                    Destroy(highlightMarker);
                }
                this.highlightMarkers.Clear();

                if (highlightAreaCache != null)
                {
                    highlightAreaCache.transform.SetParent(caster.Caster.TransformForSkill);
                    highlightAreaCache.gameObject.SetActive(false);
                }
            });
        }

        public virtual AnimationBlock LightsHighlight(TShapeResponse shapeResponse, TLogicResponse logic)
        {
            var animation = new SequentialAnimationCollection();
            animation.Add(new Action<Action>(callback =>
            {
                // The step completes only when the battle lights invoke the callback. The objects
                // of every alive captain are passed in as exclusions.
                HashSet<GameObject> excludeGameObjects = new HashSet<GameObject>();

                foreach (var captain in Singletons.players.AllAliveCaptains)
                {
                    excludeGameObjects.Add(captain.Unit.gameObject);
                }

                Singletons.battleLights.SkillHighlightStart(excludeGameObjects, callback);
            }));

            return animation;
        }

        public AnimationBlock LightsHighlightOff()
        {
            var animation = new SequentialAnimationCollection();
            animation.Add(new Action<Action>(callback =>
            {
                // Completes when the battle lights report that the highlight has ended.
                Singletons.battleLights.SkillHighlightEnd(callback);
            }));

            return animation;
        }

        public abstract AnimationBlock ApplyVisual(TShapeResponse shapeResponse, TLogicResponse logic);
    }
}
