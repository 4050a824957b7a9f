/*
 * Base attribute for cache expiry: subclass constructors set expiration, and GetExpireDate
 * delegates to its Next.
 */
using System;
using UnityEngine;

namespace Belretec.Common.Cache
{
    public abstract class ExpirationPolicy : Attribute
    {
        protected Expiration expiration;

        public virtual DateTime GetExpireDate(DateTime now)
        {
            return expiration.Next(now);
        }
    }
}
