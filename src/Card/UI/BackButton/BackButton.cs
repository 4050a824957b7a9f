/*
 * Button that passes each click to the owner set through Init. The listener is added once in Start
 * and reads the owner when the click happens, so Init may come later; with no owner the click does
 * nothing.
 */
using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.Card.UI.BackButton
{
    public class BackButton : ButtonEventTrigger
    {
        private IBackButtonOwner owner;

        public void Init(IBackButtonOwner owner)
        {
            this.owner = owner;
        }

        protected override void Start()
        {
            base.Start();
            onClick.AddListener(() =>
            {
                if (owner != null)
                {
                    owner.ClickBackButton();
                }
            });
        }
    }
}
