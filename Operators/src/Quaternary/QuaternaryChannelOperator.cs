/*
 * Serializable ChannelOperatorBase subclass whose default constructor fills its channel and
 * operator identity fields from ResourceLookup keys 882, 904 and 920.
 */
using System;
using System.Runtime.Serialization;

namespace Operators.Quaternary
{
    [Serializable()]
    internal class QuaternaryChannelOperator : ChannelOperatorBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuaternaryChannelOperator() : base()
        {
            LEV_CHANNEL_ID = ResourceLookup.onBoEPF7M(882);
            OPER_USER_ID = ResourceLookup.onBoEPF7M(904);
            OPER_USER_NAME = ResourceLookup.onBoEPF7M(920);
            // Customer name copies the operator name rather than using a key of its own.
            CUST_NAME = OPER_USER_NAME;
        }

        /// <summary>
        /// The deserialization constructor passes the data to the base and reruns none of the
        /// lookups.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected QuaternaryChannelOperator(SerializationInfo o, StreamingContext r) : base(o, r)
        {
        }
    }
}
