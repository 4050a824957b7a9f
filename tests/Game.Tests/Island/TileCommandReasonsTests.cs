/*
 * Checks that collected tile command reasons disable the command and join their messages, one per
 * line, in the order they were added, merged reasons included.
 */
using Belretec.Island;
using Xunit;

namespace Game.Tests.Island
{
    public class TileCommandReasonsTests
    {
        [Fact]
        public void ReasonsDisableTheCommandAndJoinTheirMessagesUpToTheLineLimit()
        {
            var reasons = new TileCommandReasons(TileCommandReasonCode.GoldShortage);
            var more = new TileCommandReasons(TileCommandReasonCode.IsLocked);
            more.Add(TileCommandReasonCode.MaxLevelTileShortage);
            reasons.Add(more);

            Assert.False(reasons.IsEnabled);
            Assert.Equal("ゴールドが不足しています\r\nロックされています\r\n最大レベルの島が不足しています", reasons.GetMessage());
            // With a limit of 2, only the first two messages are kept.
            Assert.Equal("ゴールドが不足しています\r\nロックされています", reasons.GetMessage(2));
        }
    }
}
