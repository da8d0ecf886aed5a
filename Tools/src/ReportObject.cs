using System;

namespace Tools
{
    /// <summary>
    /// 一条事件上报：事件所在的命名空间和位置、手机、结果时间、结果号和结果说明，以及当前用户
    /// </summary>
    public class ReportObject
    {
        /// <param name="nameSpace">事件所在的命名空间</param>
        /// <param name="eventSite">事件位置（EventSiteTool）</param>
        /// <param name="mobileInfo">当前手机（MobileUtil2.VelrinixMobileInfo），取它的设备号和型号</param>
        public ReportObject(string nameSpace, string eventSite, object mobileInfo)
        {
            NameSpace = nameSpace;
            EventSite = eventSite;
            CreateTime = DateTime.Now;
            DeviceNumber = ReadProperty(mobileInfo, "DeviceNumber");
            ModelName = ReadProperty(mobileInfo, "ModelName");
            UserId = MonitorInfo.GetInstance().UserId;
            ChannelId = MonitorInfo.GetInstance().ChannelId;
        }

        public string NameSpace { get; private set; }

        public string EventSite { get; private set; }

        public DateTime CreateTime { get; private set; }

        public string DeviceNumber { get; private set; }

        public string ModelName { get; private set; }

        public string UserId { get; private set; }

        public string ChannelId { get; private set; }

        public DateTime ResultTime { get; set; }

        public string ResultId { get; set; }

        public string ResultInfo { get; set; }

        /// <summary>
        /// 手机对象的一个字符串属性（Tools在手机库之下，按名读），没有时为null
        /// </summary>
        private static string ReadProperty(object target, string name)
        {
            if (target == null)
            {
                return null;
            }
            System.Reflection.PropertyInfo property = target.GetType().GetProperty(name);
            object value = property == null ? null : property.GetValue(target, null);
            return value == null ? null : value.ToString();
        }
    }
}
