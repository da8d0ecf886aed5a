/*
 * Serializable ChannelOperatorBase subclass whose default constructor fills its channel and
 * operator identity fields from ResourceLookup keys 932, 954 and 972.
 */
using System;
using System.Runtime.Serialization;

namespace Operators.Quinary
{
    [Serializable()]
    internal class QuinaryChannelOperator : ChannelOperatorBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuinaryChannelOperator() : base()
        {
            LEV_CHANNEL_ID = ResourceLookup.onBoEPF7M(932);
            OPER_USER_ID = ResourceLookup.onBoEPF7M(954);
            OPER_USER_NAME = ResourceLookup.onBoEPF7M(972);
            // Customer name copies the operator name rather than using a key of its own.
            CUST_NAME = OPER_USER_NAME;
        }

        /// <summary>
        /// The deserialization constructor passes the data to the base and reruns none of the
        /// lookups.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected QuinaryChannelOperator(SerializationInfo o, StreamingContext r) : base(o, r)
        {
        }
    }
}
