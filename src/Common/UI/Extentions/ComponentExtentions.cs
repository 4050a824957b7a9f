using UnityEngine;

namespace Belretec.Common.UI.Extentions
{
    public static class ComponentExtentions
    {
        /// <summary>
        /// The component of the first object named name under this one, searched depth first;
        /// null when there is none.
        /// </summary>
        public static T FindComponent<T>(this Component component, string name) where T : Component
        {
            var found = FindDeep(component.transform, name);
            return found != null ? found.GetComponent<T>() : null;
        }

        private static Transform FindDeep(Transform parent, string name)
        {
            for (var i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }
                var found = FindDeep(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
