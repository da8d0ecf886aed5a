using System;
using AssistantDataProvider;
using MobileBaseLib;
using MobileUtil2;
using Tools;

namespace OrderUtils
{
    /// <summary>
    /// 订单的生成：一部手机一次下载安装的本地订单
    /// </summary>
    public static class OrderWorker
    {
        /// <summary>
        /// 为连接的手机新建本地（离线）订单：手机的型号、IMEI、IMSI、系统版本、品牌、厂商、本次连接标识，
        /// 客户端的类型编号和电脑的系统，业务类型和是否静默订单，创建时间；应用和流量由调用者填写。没有手机时返回 null
        /// </summary>
        /// <param name="mobile">连接的手机</param>
        /// <param name="clientTypeMode">客户端类型</param>
        /// <param name="serviceId">业务类型，如 WebDataType.OrderInfo.APP_SERVICE_ID（3，应用安装）</param>
        /// <param name="isSilentOrder">是否静默安装的订单</param>
        public static LocalOrder CreateOrder(Mobile mobile, ClientTypeMode clientTypeMode, int serviceId, bool isSilentOrder)
        {
            if (mobile == null)
            {
                Logger.Logger.GetLogger(typeof(OrderWorker)).Error("没有手机，不生成订单");
                return null;
            }
            LocalOrder order = new LocalOrder();
            order.SERVICE_ID = serviceId.ToString();
            order.CLIENT_TYPE = ClientTypeTool.ClientTypeToClientTypeId(clientTypeMode.ToString());
            order.RUN_OPER_SYSTEM = CheckWinVersion.getOSInfo();
            order.MOBILE_HARDWARE_ID = mobile.USB_ID;
            if (mobile.PhoneInfo != null && mobile.PhoneInfo.mobileInfo != null)
            {
                order.MODEL_ID = mobile.PhoneInfo.mobileInfo.MODEL_ID;
            }
            PhoneDescription des = mobile.PhoneDes;
            if (des != null)
            {
                order.IMEI = des.Imei;
                order.IMSI = des.Imsi;
                order.CURR_SYSTEM_VERSION = des.OsVersion;
                order.MOBILE_BRAND = des.PhoneType;
                order.MOBILE_MODEL_NAME = des.ModelName;
                order.MOBILE_VENDOR_NAME = des.VendorName;
                order.MOBILE_INST_ID = des.MobileInstId;
            }
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            order.CREATE_LOCAL_DATE = now;
            order.COMMIT_LOCAL_DATE = now;
            order.OrderExtend.IsSilentOrder = isSilentOrder;
            return order;
        }
    }
}
