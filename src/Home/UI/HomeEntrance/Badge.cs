/*
 * Holds a badge prefab and creates its instance lazily on first access to Builder. The instance is
 * parented here without keeping its world position, so it takes this object's layout.
 */
using UnityEngine;
using Belretec.Common.UI;

namespace Belretec.Home.UI.HomeEntrance
{
    public class Badge : MonoBehaviour
    {
        [SerializeField]
        private BadgeBuilder badgePrefab;

        private BadgeBuilder _builder;
        public BadgeBuilder Builder
        {
            get
            {
                if (_builder == null)
                {
                    _builder = Instantiate<BadgeBuilder>(badgePrefab);
                    _builder.transform.SetParent(this.transform, false);
                }
                return _builder;
            }
        }
    }
}
