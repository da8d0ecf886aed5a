/*
 * Serializable ChannelOperatorBase subclass whose default constructor fills its channel and
 * operator identity fields from ResourceLookup keys 996, 1018 and 1036.
 */
using System;
using System.Runtime.Serialization;

namespace Operators.Senary
{
    [Serializable()]
    internal class SenaryChannelOperator : ChannelOperatorBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SenaryChannelOperator() : base()
        {
            LEV_CHANNEL_ID = ResourceLookup.onBoEPF7M(996);
            OPER_USER_ID = ResourceLookup.onBoEPF7M(1018);
            OPER_USER_NAME = ResourceLookup.onBoEPF7M(1036);
            // Customer name copies the operator name rather than using a key of its own.
            CUST_NAME = OPER_USER_NAME;
        }

        /// <summary>
        /// The deserialization constructor passes the data to the base and reruns none of the
        /// lookups.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected SenaryChannelOperator(SerializationInfo o, StreamingContext r) : base(o, r)
        {
        }
    }
}
