/*
 * Expiry rules used by the cache expiry attributes: a fixed minute or second span after now, the
 * next o'clock, or the nearest of a set of hours. Two of these rules can be pushed later by a
 * fixed plus a random number of seconds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Common.Cache
{
    public class JustOClockExpiration : Expiration
    {
        private readonly int offset;
        private readonly int random;
        /// <summary>
        /// 次の0時に期限が来る
        /// </summary>
        public JustOClockExpiration(int offset = 0, int random = 0)
        {
            this.offset = offset;
            this.random = random;
        }

        public DateTime Next(DateTime now)
        {
            // Random.Range with int bounds excludes the upper bound, so the added delay is offset
            // plus 0 to random seconds inclusive; offset 30 and random 60 give 30 to 90 seconds
            // after GetNextOClock's time.
            var offsetSecond = offset + UnityEngine.Random.Range(0, random + 1);
            return now.GetNextOClock().AddSeconds(offsetSecond);
        }
    }

    public class MinuteSpanExpiration : Expiration
    {
        private readonly int cacheTimeInMinutes;

        /// <summary>
        /// 指定した分の期限を持つ
        /// </summary>
        public MinuteSpanExpiration(int minutes)
        {
            // Negative spans are clamped to zero, which gives an expiry equal to now, so IsExpired
            // is already true at the next check.
            if (minutes < 0) { minutes = 0; }
            cacheTimeInMinutes = minutes;
        }

        public DateTime Next(DateTime now)
        {
            return now.AddMinutes(cacheTimeInMinutes);
        }
    }

    public class SecondSpanExpiration : Expiration
    {
        private readonly int cacheTimeInSeconds;

        /// <summary>
        /// 指定した秒の期限を持つ
        /// </summary>
        public SecondSpanExpiration(int seconds)
        {
            if (seconds < 0) { seconds = 0; }
            cacheTimeInSeconds = seconds;
        }

        public DateTime Next(DateTime now)
        {
            return now.AddSeconds(cacheTimeInSeconds);
        }
    }

    public class SpecifiedOClocksExpiration : Expiration
    {
        private readonly int[] expireOClocks;

        /// <summary>
        /// 指定した時刻になったら期限が来る
        /// </summary>
        public SpecifiedOClocksExpiration(params int[] oclocks)
        {
            expireOClocks = ToOClocks(oclocks).ToArray();
        }

        protected IEnumerable<int> ToOClocks(params int[] oclocks)
        {
            foreach (var oclock in oclocks)
            {
                // Hours outside 0 to 24 are dropped without notice.
                if (oclock >= 0 && oclock <= 24)
                {
                    yield return oclock;
                }
            }
        }

        public virtual DateTime Next(DateTime now)
        {
            var today = now.GetJustOClock();
            // Each hour becomes its distance ahead of the current hour, with 24 added when it is
            // not later. At 14:30 with {0, 12, 18} this gives 10, 22 and 4, so 4 hours are added
            // to GetJustOClock's value. An hour equal to the current one counts as 24, and an
            // empty list makes Min throw InvalidOperationException.
            var min = expireOClocks.Select(o => o - now.Hour + (o > now.Hour ? 0 : 24)).Min();
            return today.AddHours(min);
        }
    }

    public class SpecifiedOClocksWithOffsetExpiration : SpecifiedOClocksExpiration
    {
        private readonly int offset, random;

        /// <summary>
        /// 指定した時刻になったら期限が来る。指定した秒数だけずれる
        /// </summary>
        public SpecifiedOClocksWithOffsetExpiration(int offset, int random, params int[] oclocks) : base(oclocks)
        {
            this.offset = offset;
            this.random = random;
        }

        public override DateTime Next(DateTime now)
        {
            var offsetSecond = offset + UnityEngine.Random.Range(0, random + 1);
            return base.Next(now).AddSeconds(offsetSecond);
        }
    }
}
