/*
 * Identity token for a subscription. Each instance gets a fresh GUID, and two tokens are equal
 * only when their GUIDs match, which in practice means only the same instance.
 */
using System;

namespace DaldaVia.UI.Common.Events
{
    public class SubscriptionToken : IEquatable<SubscriptionToken>
    {
        private readonly Guid token;

        public SubscriptionToken()
        {
            token = Guid.NewGuid();
        }

        public bool Equals(SubscriptionToken other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            return Equals(token, other.token);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            
            // An object that is not a token becomes null through the as-cast, so it compares
            // unequal.
            return Equals(obj as SubscriptionToken);
        }

        public override int GetHashCode()
        {
            return token.GetHashCode();
        }
    }
}
