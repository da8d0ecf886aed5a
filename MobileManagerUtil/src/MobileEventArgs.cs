using System;
using MobileUtil2;

namespace MobileManagerUtil
{
    /// <summary>
    /// The phone a MobileManager event is about.
    /// </summary>
    public class MobileEventArgs : EventArgs
    {
        public MobileEventArgs(Mobile mobile)
        {
            Mobile = mobile;
        }

        public Mobile Mobile { get; private set; }
    }
}
