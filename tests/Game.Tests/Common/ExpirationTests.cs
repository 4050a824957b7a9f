/*
 * Checks how the cache expirations work out the next expiry from a given time: the next full hour,
 * the next of a list of hours, or a listed hour plus an offset. An exact match on an hour moves on
 * to the following one, so 16:00 with hours 4 and 16 gives 04:00 the next day, and the search
 * rolls over into the next day.
 */
using System;
using Belretec.Common.Cache;
using Xunit;

namespace Game.Tests.Common
{
    public class ExpirationTests
    {
        [Fact]
        public void JustOClockExpiresAtTheNextFullHour()
        {
            var expiration = new JustOClockExpiration();

            Assert.Equal(new DateTime(2026, 12, 13, 15, 0, 0), expiration.Next(new DateTime(2026, 12, 13, 14, 25, 10)));
            Assert.Equal(new DateTime(2026, 12, 14, 0, 0, 0), expiration.Next(new DateTime(2026, 12, 13, 23, 0, 0)));
        }

        [Fact]
        public void SpecifiedOClocksExpireAtTheNextListedHourAndWrapToTomorrow()
        {
            var expiration = new SpecifiedOClocksExpiration(4, 16);

            Assert.Equal(new DateTime(2026, 12, 13, 16, 0, 0), expiration.Next(new DateTime(2026, 12, 13, 14, 25, 0)));
            Assert.Equal(new DateTime(2026, 12, 14, 4, 0, 0), expiration.Next(new DateTime(2026, 12, 13, 16, 0, 0)));
        }

        [Fact]
        public void HoursOutsideTheDayAreIgnored()
        {
            // 25 and -1 fall outside 0 to 23 and are dropped, so 10 is the only hour left.
            var expiration = new SpecifiedOClocksExpiration(25, -1, 10);

            Assert.Equal(new DateTime(2026, 12, 13, 10, 0, 0), expiration.Next(new DateTime(2026, 12, 13, 9, 30, 0)));
        }

        [Fact]
        public void AnOffsetWithoutSpreadIsAddedExactly()
        {
            var expiration = new SpecifiedOClocksWithOffsetExpiration(30, 0, 4);

            Assert.Equal(new DateTime(2026, 12, 14, 4, 0, 30), expiration.Next(new DateTime(2026, 12, 13, 5, 0, 0)));
        }
    }
}
