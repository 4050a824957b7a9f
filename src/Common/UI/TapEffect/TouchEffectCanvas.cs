using UnityEngine;

namespace Belretec.Common.UI.TapEffect
{
    /// <summary>
    /// Shows an effect where the screen is touched. Each scene's settings turn it on or off; a
    /// battle runs without it.
    /// </summary>
    public class TouchEffectCanvas : IndependentSingletonMonoBehaviour<TouchEffectCanvas>, IAutoCreate
    {
        [SerializeField]
        private GameObject effectPrefab;

        [SerializeField]
        private RectTransform effectParent;

        public bool IsEnabled { get; private set; } = true;

        public void SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
        }

        private void Update()
        {
            if (!IsEnabled || effectPrefab == null || !UnityEngine.Input.GetMouseButtonDown(0))
            {
                return;
            }
            var effect = Instantiate(effectPrefab, effectParent != null ? effectParent : transform, false);
            effect.transform.position = UnityEngine.Input.mousePosition;
        }
    }
}
