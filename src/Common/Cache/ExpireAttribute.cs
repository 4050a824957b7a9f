/*
 * Attributes that select a cache's expiry rule. BaseCache reads every ExpirationPolicy attribute
 * declared on the nearest type in its hierarchy that has any, so different attributes can be
 * combined on one class, while each may appear only once.
 */
using System;

namespace Belretec.Common.Cache
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExpireInSecondsAttribute : ExpirationPolicy
    {
        /// <summary>
        /// 秒単位で有効期限切れにする
        /// </summary>
        /// <param name="seconds"></param>
        public ExpireInSecondsAttribute(int seconds)
        {
            expiration = new SecondSpanExpiration(seconds);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExpireAttribute : ExpirationPolicy
    {
        /// <summary>
        /// 分単位で有効期限切れにする
        /// </summary>
        /// <param name="minutes"></param>
        public ExpireAttribute(int minutes)
        {
            // Minutes below zero are clamped to zero by MinuteSpanExpiration.
            expiration = new MinuteSpanExpiration(minutes);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExpireInOnHourAttribute : ExpireAttribute
    {
        /// <summary>
        /// 1時間後に有効期限切れにする
        /// </summary>
        public ExpireInOnHourAttribute() : base(60) { }
    }

    /// <summary>
    /// Expiry is 60 × 24 = 1440 minutes after the update, not a clock boundary.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExpireInOnDayAttribute : ExpireAttribute
    {
        /// <summary>
        /// 1日後に有効期限切れにする
        /// </summary>
        public ExpireInOnDayAttribute() : base(60 * 24) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExpireJustOClockAttribute : ExpirationPolicy
    {
        /// <summary>
        /// 次の0時に有効期限切れにする
        /// </summary>
        public ExpireJustOClockAttribute(int offset = 0, int random = 0)
        {
            expiration = new JustOClockExpiration(offset, random);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExpireSpecifiedOClocksAttribute : ExpirationPolicy
    {
        /// <summary>
        /// 次の指定した時刻に有効期限切れにする
        /// </summary>
        public ExpireSpecifiedOClocksAttribute(params int[] oclocks)
        {
            expiration = new SpecifiedOClocksExpiration(oclocks);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExpireSpecifiedOClocksWithOffsetAttribute : ExpireSpecifiedOClocksAttribute
    {
        /// <summary>
        /// 次の指定した時刻に一定の時間 (0～random+offset秒)ずれた時刻に有効期限切れにする
        /// </summary>
        public ExpireSpecifiedOClocksWithOffsetAttribute(int offset, int random, params int[] oclocks) : base()
        {
            // The base constructor runs with an empty hour list, and its expiration is then
            // replaced here by the offset variant built from the same hours.
            expiration = new SpecifiedOClocksWithOffsetExpiration(offset, random, oclocks);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class NoExpireAttribute : ExpirationPolicy
    {
        /// <summary>
        /// 有効期限切れにしない
        /// </summary>
        public NoExpireAttribute() { }

        /// <summary>
        /// Returns DateTime.MaxValue, but BaseCache never asks for it: finding this attribute marks
        /// the cache permanent and discards the other policies found with it.
        /// </summary>
        public override DateTime GetExpireDate(DateTime now)
        {
            return DateTime.MaxValue;
        }
    }
}
