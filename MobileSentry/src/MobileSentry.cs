/*
 * Defines the base for device sources. Subclasses implement Start and Stop and call the protected
 * raisers to announce added or removed mobiles. Each raiser checks for subscribers first, so
 * raising with none attached does nothing.
 */
using MobileConnector;
using MobileUtil2;
using Logger;

namespace MobileSentry
{
    public abstract class MobileSentry
    {
        /// <summary>
        /// The sender is whatever the subclass passes; AdbSentry passes itself.
        /// </summary>
        public delegate void OnMobileHandler(object sender, Mobile mobile);

        public abstract void Start();
        public abstract void Stop();

        /// <summary>
        /// 设备插入后事件通知
        /// </summary>
        public event OnMobileHandler OnMobileAdd;
        /// <summary>
        /// 设备拔出后事件通知
        /// </summary>
        public event OnMobileHandler OnMobileRemove;

        protected void onMobileAdd(object sender, Mobile mobile)
        {
            if (OnMobileAdd != null)
                OnMobileAdd(sender, mobile);
        }

        protected void onMobileRemove(object sender, Mobile mobile)
        {
            if (OnMobileRemove != null)
                OnMobileRemove(sender, mobile);
        }
    }
}
