/*
 * Subclass of ChannelOperatorBase whose constructor fills the channel ID, operator user ID and
 * operator user name from ResourceLookup keys 1124, 1146 and 1164.
 */
namespace Operators.Octonary
{
    internal class OctonaryChannelOperator : ChannelOperatorBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public OctonaryChannelOperator() : base()
        {
            LEV_CHANNEL_ID = ResourceLookup.onBoEPF7M(1124);
            OPER_USER_ID = ResourceLookup.onBoEPF7M(1146);
            OPER_USER_NAME = ResourceLookup.onBoEPF7M(1164);
            // Customer name copies the operator name rather than using a key of its own.
            CUST_NAME = OPER_USER_NAME;
        }
    }
}
