using System.Linq;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.SavingScroll;
using Elrezo;
using UnityEngine;

namespace Belretec.Home.Tutorial
{
    /// <summary>
    /// A scroll list the tutorial points into; its items are found by their id.
    /// </summary>
    public class TutorialScrollTarget : TutorialEmphasizeTarget
    {
        [SerializeField] private SavingScrollView scrollView;

        public Option<SavingScrollView> ScrollView
        {
            get
            {
                if (scrollView == null) scrollView = GetComponentInChildren<SavingScrollView>();
                return scrollView == null ? Option<SavingScrollView>.None() : Option<SavingScrollView>.Some(scrollView);
            }
        }

        /// <summary>
        /// Only items shown at the moment exist, so an item scrolled out of view is not found.
        /// </summary>
        public Option<ScrollItem> GetScrollItemById(long id)
        {
            return ScrollView.FlatMap(view =>
            {
                var item = view.GetComponentsInChildren<ScrollItem>().FirstOrDefault(a => a.Id == id);
                return item == null ? Option<ScrollItem>.None() : Option<ScrollItem>.Some(item);
            });
        }

        public Option<SingleTouchEventTrigger> GetScrollItemEventTriggerById(long id)
        {
            return GetScrollItemById(id).FlatMap(item =>
            {
                var trigger = item.GetComponentInChildren<SingleTouchEventTrigger>();
                return trigger == null ? Option<SingleTouchEventTrigger>.None() : Option<SingleTouchEventTrigger>.Some(trigger);
            });
        }
    }
}
