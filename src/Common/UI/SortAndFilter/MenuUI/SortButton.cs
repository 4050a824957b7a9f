/*
 * Button for one sort key that moves that key to the top when clicked. Its graphic is on only
 * while its key is the top key, and it is refreshed on start and on every TopSortKeyChanged event.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.UI.Input;

namespace Belretec.Common.UI.SortAndFilter.MenuUI
{
    public class SortButton : ButtonEventTrigger
    {
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Toggle toggle;

        private SortKeyEnum sortKeyId;

        protected override void Start()
        {
            base.Start();
            SetEnabledState();
            onClick.RemoveAllListeners();
            // The lambda reads sortKeyId when it runs, so it uses the value that Init set.
            onClick.AddListener(() => SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.ChangeTopSortKey(sortKeyId));
            SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.TopSortKeyChanged += OnTopSortKeyChanged;
            // Sets the graphic to the current state before any event arrives.
            OnTopSortKeyChanged(SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.SortKeys.TopSortKey);
        }

        protected override void OnDestroy()
        {
            if(SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene) != null)
            {
                SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.TopSortKeyChanged -= OnTopSortKeyChanged;
            }
            base.OnDestroy();
        }

        private void OnTopSortKeyChanged(ISortKey topSortKey)
        {
            // On only for the button whose key is now the top key. Every other sort button turns
            // off when the same event reaches it.
            UIUtility.ChangeButtonGraphicUsingToggle(topSortKey.Id == sortKeyId, toggle, this);
        }

        /// <summary>
        /// Called by SortAndFilterUIBuilder right after Instantiate, which sets the key id and its
        /// displayed name.
        /// </summary>
        public void Init(ISortKey sortKey)
        {
            sortKeyId = sortKey.Id;
            nameText.text = sortKey.Name;
        }

        /// <summary>
        /// Clicking any sort button plays the select sound.
        /// </summary>
        protected override Common.Sounds.CriWare.ISoundPlayable[] EnabledButtonSEPaths
        {
            get
            {
                return new Common.Sounds.CriWare.ISoundPlayable[] {Constants.SoundConst.SelectSEPath};
            }
        }
    }
}
