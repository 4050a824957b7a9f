using Belretec.Island;
using Xunit;

namespace Game.Tests.Island
{
    public class TileCommandReasonsTests
    {
        [Fact]
        public void ACommandWithoutReasonsIsEnabledAndSaysNothing()
        {
            var reasons = new TileCommandReasons();

            Assert.True(reasons.IsEnabled);
            Assert.Equal(string.Empty, reasons.GetMessage());
        }

        [Fact]
        public void ReasonsDisableTheCommandAndJoinTheirMessagesUpToTheLineLimit()
        {
            var reasons = new TileCommandReasons(TileCommandReasonCode.GoldShortage);
            var more = new TileCommandReasons(TileCommandReasonCode.IsLocked);
            more.Add(TileCommandReasonCode.MaxLevelTileShortage);
            reasons.Add(more);

            Assert.False(reasons.IsEnabled);
            Assert.Equal("ゴールドが不足しています\r\nロックされています\r\n最大レベルの島が不足しています", reasons.GetMessage());
            Assert.Equal("ゴールドが不足しています\r\nロックされています", reasons.GetMessage(2));
        }

        [Fact]
        public void EveryReasonCodeHasItsOwnMessage()
        {
            foreach (TileCommandReasonCode code in System.Enum.GetValues(typeof(TileCommandReasonCode)))
            {
                var message = new TileCommandReason(code).Message;
                Assert.False(string.IsNullOrEmpty(message));
                if (code != TileCommandReasonCode.Unclassified)
                {
                    Assert.NotEqual(new TileCommandReason(TileCommandReasonCode.Unclassified).Message, message);
                }
            }
        }
    }
}
