using System;
using MobileUtil2;

namespace WelraLix
{
    /// <summary>
    /// 手机插入、拔出事件的参数：当前手机的信息
    /// </summary>
    public class MobileArgs : EventArgs
    {
        public MobileArgs(VelrinixMobileInfo mobileInfo)
        {
            MobileInfo = mobileInfo;
        }

        public VelrinixMobileInfo MobileInfo { get; private set; }
    }
}
