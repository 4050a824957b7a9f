/*
 * Keeps a pool of button instances under this transform and shows exactly as many as there are
 * models in the list, hiding the rest.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Summon.UI.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Summon.UI.Parts
{
    public class PlayGachaButtonManager : MonoBehaviour
    {
        [SerializeField] private GameObject buttonPrefab;
        private ChildStorageKeeper<PlayGachaButtonBuilder> buttons;

        /// <summary>
        /// The pool is created in Awake, so Init must not run before this component has awoken.
        /// </summary>
        private void Awake()
        {
            buttons = new ChildStorageKeeper<PlayGachaButtonBuilder>(
                buttonPrefab: buttonPrefab,
                parent: transform);
        }

        /// <summary>
        /// With 2 models and 5 pooled buttons, items 0 and 1 are activated and items 2 to 4 are
        /// deactivated. Only visibility changes; the models are not handed to the buttons here.
        /// </summary>
        public void Init(List<GachaModel> gachaModelList)
        {
            var buttonIndex = 0;
            for (; buttonIndex < gachaModelList.Count; buttonIndex += 1)
            {
                buttons.Storage.GetItemByIndex(buttonIndex).gameObject.SetActive(true);
            }

            // Continues from where the first loop stopped and hides every remaining pooled button.
            for (; buttonIndex < buttons.Storage.Count; buttonIndex += 1)
            {
                buttons.Storage.GetItemByIndex(buttonIndex).gameObject.SetActive(false);
            }
        }
    }
}
