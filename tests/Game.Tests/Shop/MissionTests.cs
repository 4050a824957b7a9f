using System;
using Belretec.Common.Enum;
using Belretec.Mission;
using Belretec.Network.API.Models;
using Xunit;

namespace Game.Tests.Shop
{
    public class MissionTests
    {
        private static MissionStatusInfo Mission(int status)
        {
            return new MissionStatusInfo(1, 1, status, null);
        }

        [Fact]
        public void TheStatusTabsSplitReceivedMissionsFromTheRest()
        {
            // J23: the list is filtered by the selected status tab (MissionUIVariables).
            var received = Mission((int)MissionStatusType.Received);
            var failed = Mission(2);

            Assert.True(MissionUIUtility.FilterByStatus(received, SelectingMissionStatus.All));
            Assert.True(MissionUIUtility.FilterByStatus(received, SelectingMissionStatus.Received));
            Assert.False(MissionUIUtility.FilterByStatus(received, SelectingMissionStatus.Challenge));

            // A failed mission (status 2) is shown as still being challenged.
            Assert.True(MissionUIUtility.FilterByStatus(failed, SelectingMissionStatus.Challenge));
            Assert.False(MissionUIUtility.FilterByStatus(failed, SelectingMissionStatus.Received));
        }

        [Theory]
        [InlineData(2026, 5, 1, 3, 59, 2026, 5, 1)]
        [InlineData(2026, 5, 1, 4, 0, 2026, 5, 2)]
        [InlineData(2026, 12, 31, 23, 30, 2027, 1, 1)]
        public void DailyMissionsEndAtTheNextFourOClock(int y, int mo, int d, int h, int mi, int ey, int emo, int ed)
        {
            var limit = MissionUIRoot.GetDailyMissionLimitTime(new DateTime(y, mo, d, h, mi, 30));

            Assert.Equal(new DateTime(ey, emo, ed, 4, 0, 0), limit);
        }
    }
}
