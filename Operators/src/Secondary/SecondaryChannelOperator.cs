/*
 * Serializable ChannelOperatorBase subclass whose default constructor fills its channel and
 * operator identity fields from ResourceLookup keys 780, 802 and 818.
 */
using System;
using System.Runtime.Serialization;

namespace Operators.Secondary
{
    [Serializable()]
    internal class SecondaryChannelOperator : ChannelOperatorBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SecondaryChannelOperator() : base()
        {
            LEV_CHANNEL_ID = ResourceLookup.onBoEPF7M(780);
            OPER_USER_ID = ResourceLookup.onBoEPF7M(802);
            OPER_USER_NAME = ResourceLookup.onBoEPF7M(818);
            // Customer name copies the operator name rather than using a key of its own.
            CUST_NAME = OPER_USER_NAME;
        }

        /// <summary>
        /// The deserialization constructor passes the data to the base and reruns none of the
        /// lookups.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected SecondaryChannelOperator(SerializationInfo o, StreamingContext r) : base(o, r)
        {
        }
    }
}
