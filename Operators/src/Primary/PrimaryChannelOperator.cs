/*
 * Serializable ChannelOperatorBase subclass whose default constructor fills its channel and
 * operator identity fields from ResourceLookup keys 730, 752 and 768.
 */
using System;
using System.Runtime.Serialization;

namespace Operators.Primary
{
    [Serializable()]
    internal class PrimaryChannelOperator : ChannelOperatorBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PrimaryChannelOperator() : base()
        {
            LEV_CHANNEL_ID = ResourceLookup.onBoEPF7M(730);
            OPER_USER_ID = ResourceLookup.onBoEPF7M(752);
            OPER_USER_NAME = ResourceLookup.onBoEPF7M(768);
            // Customer name copies the operator name rather than using a key of its own.
            CUST_NAME = OPER_USER_NAME;
        }

        /// <summary>
        /// The deserialization constructor passes the data to the base and reruns none of the
        /// lookups.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected PrimaryChannelOperator(SerializationInfo o, StreamingContext r) : base(o, r)
        {
        }
    }
}
