/*
 * Hides its GameObject whenever the running platform is in the serialized platform list, both at
 * startup and when the list is edited.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Belretec.Common.Platform
{
    public class HideOnSpecificPlatform : MonoBehaviour
    {
	    [SerializeField]
	    List<RuntimePlatform> platform = new List<RuntimePlatform>();
	    
        void Start()
        {
            SetActiveDependOnPlatform();
        }

        /// <summary>
        /// Reapplies the rule whenever the list is edited in the Inspector.
        /// </summary>
        private void OnValidate()
        {
	        SetActiveDependOnPlatform();
        }

        /// <summary>
        /// An empty list keeps the object active. In the editor, Application.platform reports the
        /// editor platform.
        /// </summary>
        public void SetActiveDependOnPlatform() => gameObject.SetActive(!platform.Contains(Application.platform));
    }
}
