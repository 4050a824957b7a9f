/*
 * Shows one formation in a scroll entry. UpdateItem writes the name at once, then loads the icon
 * sprite through the asset download manager and shows the object only after the sprite arrives. A
 * null formation hides the object.
 */
using Belretec.Common.Storage;
using Belretec.Common.UI;
using UnityEngine;
using AssetFileLoaders;
using UnityEngine.UI;

namespace Belretec.Battle.Formation
{
    public class FormationItem : MonoBehaviour
    {
        public Text formationName;
        public Image formationImg;


        public void UpdateItem(FormationData formation)
        {
            if (formation != null)
            {
                formationName.text = $"{formation.name}";
                CoroutineRunner.Instance.SafeStartCoroutine(
                    AssetDownloadManager.Instance.LoadAsync<Sprite>(formation.FormationIconImageFullPath, (objOption) =>
                {
                    // The callback can run after this component is destroyed, and Unity's
                    // overloaded null check then skips it. A failed load leaves the object's
                    // visibility as it was.
                    if (this != null && objOption.IsDefined)
                    {
                        this.formationImg.sprite = objOption.Get();
                        this.gameObject.SetActive(true);
                    }
                }), null);
            }
            else
            {   //nullならデータがまだ取れてない
                this.gameObject.SetActive(false);
                return;
            }
        }
    }
}
