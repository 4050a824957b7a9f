/*
 * A toggleable filter over T: subclasses give the test and default state, and Filterate rejects
 * everything while disabled.
 */
using UnityEngine;

namespace Belretec.Common.UI.SortAndFilter {
    public abstract class Filter<T> : IFilter {
        public abstract FilterEnum Id { get; }
        public abstract Sprite GetIconSprite(FilterAssets filterAssets);
        public abstract bool DefaultEnabled { get; }

        public abstract bool ApplyFilter(T t);

        /// <summary>
        /// DefaultEnabled is read here in the base constructor, so an override must not rely on
        /// subclass fields that the subclass constructor sets.
        /// </summary>
        public Filter () {
            Enabled = DefaultEnabled;
        }
        public bool Enabled { get; set; }

        public bool Disabled { get { return !Enabled; } }

        public bool Filterate(T t) {
            if (!this.Enabled) {
                return false;
            }
            return this.ApplyFilter (t);
        }
    }
}
