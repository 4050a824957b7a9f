/*
 * Checks how DemeanorSet draws an action for a demeanor from its weighted actions.
 */
using System.Collections.Generic;
using Belretec.Card;
using Xunit;

namespace Game.Tests.Card
{
    public class DemeanorTests
    {
        [Fact]
        public void AnActionIsDrawnOnlyAmongThoseWithWeight()
        {
            var set = new DemeanorUtility.DemeanorSet();
            set.dict.Add(Demeanor.WaveHand, new Dictionary<int, float> { { 3, 0f }, { 7, 5f } });

            // Action 3 has weight 0, so each of the twenty draws must land on action 7.
            for (var i = 0; i < 20; i++)
            {
                Assert.Equal(7, set.GetAction(Demeanor.WaveHand));
            }
        }

        [Fact]
        public void ADemeanorWithNoActionsGivesTheDefaultAction()
        {
            var set = new DemeanorUtility.DemeanorSet();

            // Appeal was never added, so Get yields no actions and GetAction falls back to 0.
            Assert.Empty(set.Get(Demeanor.Appeal));
            Assert.Equal(0, set.GetAction(Demeanor.Appeal));
        }
    }
}
