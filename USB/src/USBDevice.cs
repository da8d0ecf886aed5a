using System;

namespace USB
{
    /// <summary>
    /// 一个 USB 设备（手机本身或它的 adb 接口），id 取自 SetupApi
    /// </summary>
    public class USBDevice
    {
        /// <summary>
        /// adb 接口的兼容 id 中的类、子类、协议
        /// </summary>
        private const string ADB_INTERFACE_CLASS = "CLASS_FF&SUBCLASS_42&PROT_01";

        /// <summary>
        /// 硬件 id（设备的第一个），如 USB\VID_18D1&amp;PID_4EE2&amp;MI_01
        /// </summary>
        public string HId { get; set; }

        /// <summary>
        /// 第一个兼容 id，如 USB\Class_ff&amp;SubClass_42&amp;Prot_01；没有时为 null
        /// </summary>
        public string CompatibleId { get; set; }

        /// <summary>
        /// 设备实例 id，如 USB\VID_18D1&amp;PID_4EE2\0123456789ABCDEF
        /// </summary>
        public string InstanceId { get; set; }

        /// <summary>
        /// 厂商 id，硬件 id 中 VID_ 后的四位（大写）；没有时为空串
        /// </summary>
        public string VID
        {
            get { return IdAfter("VID_"); }
        }

        /// <summary>
        /// 产品 id，硬件 id 中 PID_ 后的四位（大写）；没有时为空串
        /// </summary>
        public string PID
        {
            get { return IdAfter("PID_"); }
        }

        /// <summary>
        /// 手机的 USB id，如 VID_18D1&amp;PID_4EE2；同一手机的设备和接口相同，硬件 id 中没有时为空串
        /// </summary>
        public string USB_ID
        {
            get { return VID == "" || PID == "" ? "" : "VID_" + VID + "&PID_" + PID; }
        }

        /// <summary>
        /// 是否手机打开 USB 调试后出现的 adb 接口
        /// </summary>
        public bool IsAdbDevice
        {
            get { return CompatibleId != null && CompatibleId.ToUpper().Contains(ADB_INTERFACE_CLASS); }
        }

        private string IdAfter(string key)
        {
            string hid = (HId ?? "").ToUpper();
            int index = hid.IndexOf(key);
            if (index < 0 || index + key.Length + 4 > hid.Length)
            {
                return "";
            }
            return hid.Substring(index + key.Length, 4);
        }
    }
}
