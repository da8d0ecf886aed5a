/*
 * Holds one phone order recorded offline, together with the operator, device and app-install
 * details collected for it and a nested LocalOrderExtend, and makes it serializable field by
 * field. GetObjectData writes every field into the SerializationInfo under a string key, and the
 * protected constructor reads each one back under the same key through GetValue. GetValue turns
 * any read failure into a logged error and the type's default value. A stream that lacks a key
 * therefore still deserializes, with that field set to zero or null instead of failing. A new
 * object starts with OrderExtend already created and IS_OFFLINE_ORDER set to 1.
 */
using EnciphermentUtils;
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace AssistantDataProvider
{
    /// <summary>
    /// 离线手机本地订单
    /// </summary>
    [Serializable]
    public class LocalOrder : ISerializable
    {
        /// <summary>
        /// 自增主键
        /// </summary>
        public long ID;
        /// <summary>
        /// 工单编号
        /// </summary>
        public string WORK_ORDER_ID;
        /// <summary>
        /// 客户编号
        /// </summary>
        public string CUST_NO;
        /// <summary>
        /// 客户姓名
        /// </summary>
        public string CUST_NAME;
        /// <summary>
        /// 支付账号(受理号码)
        /// </summary>
        public string PAY_NO;
        /// <summary>
        /// 支付业务类型
        /// </summary>
        public string SERVICE_ID;
        /// <summary>
        /// 支付方式：月支付
        /// </summary>
        public string PAY_METHOD;
        /// <summary>
        /// 支付费率
        /// </summary>
        public int PAY_RATE;
        /// <summary>
        /// 是否包月
        /// </summary>
        public int IS_MONTH_CYCLE;
        /// <summary>
        /// 备注
        /// </summary>
        public string REMARK;
        /// <summary>
        /// 操作人
        /// </summary>
        public string OPER_USER_ID;
        /// <summary>
        /// 操作人姓名
        /// </summary>
        public string OPER_USER_NAME;
        /// <summary>
        /// 手机型号
        /// </summary>
        public string MODEL_ID;
        /// <summary>
        /// Imei
        /// </summary>
        public string IMEI;
        /// <summary>
        /// 当前系统版本
        /// </summary>
        public string CURR_SYSTEM_VERSION;
        /// <summary>
        /// 系统版本
        /// </summary>
        public string RUN_OPER_SYSTEM;
        /// <summary>
        /// 操作人
        /// </summary>
        public string SUB_OPER_USER_ID;
        /// <summary>
        /// 客户端类型
        /// </summary>
        public string CLIENT_TYPE;
        /// <summary>
        /// Mac地址
        /// </summary>
        public string MOBILE_MAC_ADDR;
        /// <summary>
        /// MobileInstId
        /// </summary>
        public string MOBILE_INST_ID;
        /// <summary>
        /// 渠道标识
        /// </summary>
        public string LEV_CHANNEL_ID;
        /// <summary>
        /// Imsi
        /// </summary>
        public string IMSI;
        /// <summary>
        /// 手机号码
        /// </summary>
        public string MOBILE_NUM;
        /// <summary>
        /// 是否离线单
        /// </summary>
        public int IS_OFFLINE_ORDER = 1;
        /// <summary>
        /// 本地创建时间
        /// </summary>
        public string CREATE_LOCAL_DATE;
        /// <summary>
        /// 创建时间是否異常
        /// </summary>
        public int IS_CREATE_LOCAL_DATE_ERROR;
        /// <summary>
        /// 保存时间
        /// </summary>
        public string COMMIT_LOCAL_DATE;
        /// <summary>
        /// 保存时间是否異常
        /// </summary>
        public int IS_COMMIT_LOCAL_DATE_ERROR;
        /// <summary>
        /// 下载应用
        /// </summary>
        public string DOWNLOAD_APPS;
        /// <summary>
        /// 下载商城
        /// </summary>
        public string DOWNLOAD_APPRPS;
        /// <summary>
        /// 成功安装
        /// </summary>
        public string SUCCEE_APPS;
        /// <summary>
        /// 失败安装
        /// </summary>
        public string FAIL_APPS;
        /// <summary>
        /// 重复安装
        /// </summary>
        public string REPEAT_APPS;
        /// <summary>
        /// 手机连接时间
        /// </summary>
        public string MOBILE_CONN_TIME;
        /// <summary>
        /// 真实下载大小
        /// </summary>
        public string REAL_DL_APP_SIZE;
        /// <summary>
        /// 真实下载时间
        /// </summary>
        public string REAL_DL_APP_TIME;
        /// <summary>
        /// 真实成功安装大小
        /// </summary>
        public string INST_APP_SUCC_SIZE;
        /// <summary>
        /// 真实成功安装时间
        /// </summary>
        public string INST_APP_SUCC_TIME;
        /// <summary>
        /// 品牌
        /// </summary>
        public string MOBILE_BRAND;
        /// <summary>
        /// 手机分辨率
        /// </summary>
        public string MOBILE_TYPE;
        /// <summary>
        /// 内核信息
        /// </summary>
        public string MOBILE_MODEL_NAME;
        /// <summary>
        /// 硬件ID
        /// </summary>
        public string MOBILE_HARDWARE_ID;
        /// <summary>
        /// 制造商
        /// </summary>
        public string MOBILE_VENDOR_NAME;
        /// <summary>
        /// 基站
        /// </summary>
        public string MOBILE_CID;

        /// <summary>
        /// Nested extension record, serialized as a value of its own under the key "OrderExtend",
        /// so its contents travel with the order.
        /// </summary>
        public LocalOrderExtend OrderExtend;

        /// <summary>
        /// Creates an empty order in which all string fields are null and the other numeric fields
        /// are 0. The exceptions are IS_OFFLINE_ORDER, which is 1 from its initializer, and a fresh
        /// OrderExtend.
        /// </summary>
        public LocalOrder()
        {
            // Creating OrderExtend here lets code working on a new order use it without a null
            // check. The deserialization constructor does not run this line, so after
            // deserialization OrderExtend is whatever GetValue returns.
            this.OrderExtend = new LocalOrderExtend();
        }

        #region 序列化
        /// <summary>
        /// Explicit interface implementation, so it is reached only through an ISerializable
        /// reference, which is how the formatter calls it. The keys written here and the keys read
        /// in the protected constructor must match exactly. If a key is renamed on one side only,
        /// the read fails, GetValue logs the error, and the field comes back as its default. The
        /// order of these calls does not matter, because values are read back by name.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            //串行化的方法中使用AddValue将对象的变量相应的值关联到一个字符串,传递给串行化引擎.
            //序列化时>> info.AddValue("成员名、序列化数据时的名称，可以与成员不同名",成员的值)
            info.AddValue("ID", this.ID, typeof(long));
            // A null string is stored as null and comes back as null, so unset text fields survive
            // a round trip unchanged.
            info.AddValue("WORK_ORDER_ID", this.WORK_ORDER_ID, typeof(string));
            info.AddValue("CUST_NO", this.CUST_NO, typeof(string));
            info.AddValue("CUST_NAME", this.CUST_NAME, typeof(string));
            info.AddValue("PAY_NO", this.PAY_NO, typeof(string));
            info.AddValue("SERVICE_ID", this.SERVICE_ID, typeof(string));
            info.AddValue("PAY_METHOD", this.PAY_METHOD, typeof(string));
            info.AddValue("PAY_RATE", this.PAY_RATE, typeof(int));
            info.AddValue("IS_MONTH_CYCLE", this.IS_MONTH_CYCLE, typeof(int));
            info.AddValue("REMARK", this.REMARK, typeof(string));
            info.AddValue("OPER_USER_ID", this.OPER_USER_ID, typeof(string));
            info.AddValue("OPER_USER_NAME", this.OPER_USER_NAME, typeof(string));
            info.AddValue("MODEL_ID", this.MODEL_ID, typeof(string));
            info.AddValue("IMEI", this.IMEI, typeof(string));
            info.AddValue("CURR_SYSTEM_VERSION", this.CURR_SYSTEM_VERSION, typeof(string));
            info.AddValue("RUN_OPER_SYSTEM", this.RUN_OPER_SYSTEM, typeof(string));
            info.AddValue("SUB_OPER_USER_ID", this.SUB_OPER_USER_ID, typeof(string));
            info.AddValue("CLIENT_TYPE", this.CLIENT_TYPE, typeof(string));
            info.AddValue("MOBILE_MAC_ADDR", this.MOBILE_MAC_ADDR, typeof(string));
            info.AddValue("MOBILE_INST_ID", this.MOBILE_INST_ID, typeof(string));
            info.AddValue("LEV_CHANNEL_ID", this.LEV_CHANNEL_ID, typeof(string));
            info.AddValue("IMSI", this.IMSI, typeof(string));
            info.AddValue("MOBILE_NUM", this.MOBILE_NUM, typeof(string));
            // Written as stored, so a deserialized order keeps the sender's value here instead of
            // the initializer's 1.
            info.AddValue("IS_OFFLINE_ORDER", this.IS_OFFLINE_ORDER, typeof(int));
            info.AddValue("CREATE_LOCAL_DATE", this.CREATE_LOCAL_DATE, typeof(string));
            info.AddValue("IS_CREATE_LOCAL_DATE_ERROR", this.IS_CREATE_LOCAL_DATE_ERROR, typeof(int));
            info.AddValue("COMMIT_LOCAL_DATE", this.COMMIT_LOCAL_DATE, typeof(string));
            info.AddValue("IS_COMMIT_LOCAL_DATE_ERROR", this.IS_COMMIT_LOCAL_DATE_ERROR, typeof(int));
            info.AddValue("DOWNLOAD_APPS", this.DOWNLOAD_APPS, typeof(string));
            info.AddValue("DOWNLOAD_APPRPS", this.DOWNLOAD_APPRPS, typeof(string));
            info.AddValue("SUCCEE_APPS", this.SUCCEE_APPS, typeof(string));
            info.AddValue("FAIL_APPS", this.FAIL_APPS, typeof(string));
            info.AddValue("REPEAT_APPS", this.REPEAT_APPS, typeof(string));
            info.AddValue("MOBILE_CONN_TIME", this.MOBILE_CONN_TIME, typeof(string));
            info.AddValue("REAL_DL_APP_SIZE", this.REAL_DL_APP_SIZE, typeof(string));
            info.AddValue("REAL_DL_APP_TIME", this.REAL_DL_APP_TIME, typeof(string));
            info.AddValue("INST_APP_SUCC_SIZE", this.INST_APP_SUCC_SIZE, typeof(string));
            info.AddValue("INST_APP_SUCC_TIME", this.INST_APP_SUCC_TIME, typeof(string));
            info.AddValue("MOBILE_BRAND", this.MOBILE_BRAND, typeof(string));
            info.AddValue("MOBILE_TYPE", this.MOBILE_TYPE, typeof(string));
            info.AddValue("MOBILE_MODEL_NAME", this.MOBILE_MODEL_NAME, typeof(string));
            info.AddValue("MOBILE_HARDWARE_ID", this.MOBILE_HARDWARE_ID, typeof(string));
            info.AddValue("MOBILE_VENDOR_NAME", this.MOBILE_VENDOR_NAME, typeof(string));
            info.AddValue("MOBILE_CID", this.MOBILE_CID, typeof(string));
            // Serialized as a nested object, so the formatter also walks LocalOrderExtend's own
            // state, and that type has to be serializable for this write to succeed. A null
            // OrderExtend is written as null.
            info.AddValue("OrderExtend", this.OrderExtend, typeof(LocalOrderExtend));
        }

        /// <summary>
        /// Reads back every field under the key GetObjectData wrote it with.
        /// </summary>
        protected LocalOrder(SerializationInfo info, StreamingContext context)
        {
            // Runs instead of the public constructor during deserialization, so OrderExtend is not
            // pre-created. Field initializers still run first, which is why IS_OFFLINE_ORDER is 1
            // until the assignment further down overwrites it.
            this.ID = GetValue<long>(info, "ID");
            this.WORK_ORDER_ID = GetValue<string>(info, "WORK_ORDER_ID");
            this.CUST_NO = GetValue<string>(info, "CUST_NO");
            this.CUST_NAME = GetValue<string>(info, "CUST_NAME");
            this.PAY_NO = GetValue<string>(info, "PAY_NO");
            this.SERVICE_ID = GetValue<string>(info, "SERVICE_ID");
            this.PAY_METHOD = GetValue<string>(info, "PAY_METHOD");
            this.PAY_RATE = GetValue<int>(info, "PAY_RATE");
            this.IS_MONTH_CYCLE = GetValue<int>(info, "IS_MONTH_CYCLE");
            this.REMARK = GetValue<string>(info, "REMARK");
            this.OPER_USER_ID = GetValue<string>(info, "OPER_USER_ID");
            this.OPER_USER_NAME = GetValue<string>(info, "OPER_USER_NAME");
            this.MODEL_ID = GetValue<string>(info, "MODEL_ID");
            this.IMEI = GetValue<string>(info, "IMEI");
            this.CURR_SYSTEM_VERSION = GetValue<string>(info, "CURR_SYSTEM_VERSION");
            this.RUN_OPER_SYSTEM = GetValue<string>(info, "RUN_OPER_SYSTEM");
            this.SUB_OPER_USER_ID = GetValue<string>(info, "SUB_OPER_USER_ID");
            this.CLIENT_TYPE = GetValue<string>(info, "CLIENT_TYPE");
            this.MOBILE_MAC_ADDR = GetValue<string>(info, "MOBILE_MAC_ADDR");
            this.MOBILE_INST_ID = GetValue<string>(info, "MOBILE_INST_ID");
            this.LEV_CHANNEL_ID = GetValue<string>(info, "LEV_CHANNEL_ID");
            this.IMSI = GetValue<string>(info, "IMSI");
            this.MOBILE_NUM = GetValue<string>(info, "MOBILE_NUM");
            // Example: reading a stream written without IS_OFFLINE_ORDER makes the lookup throw
            // inside GetValue, which logs it and returns 0. The order is then read back as 0 here,
            // although a newly constructed LocalOrder would hold 1.
            this.IS_OFFLINE_ORDER = GetValue<int>(info, "IS_OFFLINE_ORDER");
            this.CREATE_LOCAL_DATE = GetValue<string>(info, "CREATE_LOCAL_DATE");
            this.IS_CREATE_LOCAL_DATE_ERROR = GetValue<int>(info, "IS_CREATE_LOCAL_DATE_ERROR");
            this.COMMIT_LOCAL_DATE = GetValue<string>(info, "COMMIT_LOCAL_DATE");
            this.IS_COMMIT_LOCAL_DATE_ERROR = GetValue<int>(info, "IS_COMMIT_LOCAL_DATE_ERROR");
            this.DOWNLOAD_APPS = GetValue<string>(info, "DOWNLOAD_APPS");
            this.DOWNLOAD_APPRPS = GetValue<string>(info, "DOWNLOAD_APPRPS");
            this.SUCCEE_APPS = GetValue<string>(info, "SUCCEE_APPS");
            this.FAIL_APPS = GetValue<string>(info, "FAIL_APPS");
            this.REPEAT_APPS = GetValue<string>(info, "REPEAT_APPS");
            this.MOBILE_CONN_TIME = GetValue<string>(info, "MOBILE_CONN_TIME");
            this.REAL_DL_APP_SIZE = GetValue<string>(info, "REAL_DL_APP_SIZE");
            this.REAL_DL_APP_TIME = GetValue<string>(info, "REAL_DL_APP_TIME");
            this.INST_APP_SUCC_SIZE = GetValue<string>(info, "INST_APP_SUCC_SIZE");
            this.INST_APP_SUCC_TIME = GetValue<string>(info, "INST_APP_SUCC_TIME");
            this.MOBILE_BRAND = GetValue<string>(info, "MOBILE_BRAND");
            this.MOBILE_TYPE = GetValue<string>(info, "MOBILE_TYPE");
            this.MOBILE_MODEL_NAME = GetValue<string>(info, "MOBILE_MODEL_NAME");
            this.MOBILE_HARDWARE_ID = GetValue<string>(info, "MOBILE_HARDWARE_ID");
            this.MOBILE_VENDOR_NAME = GetValue<string>(info, "MOBILE_VENDOR_NAME");
            this.MOBILE_CID = GetValue<string>(info, "MOBILE_CID");
            // If this key is missing or unreadable, null is assigned, so a deserialized order can
            // have a null OrderExtend even though the public constructor never leaves it null.
            this.OrderExtend = GetValue<LocalOrderExtend>(info, "OrderExtend");
        }

        // 序列化时用到的辅助函数
        private T GetValue<T>(SerializationInfo e, string o)
        {
            // Looks up key o in e and converts the stored value to T. Any exception, such as a
            // missing key or a value that cannot be converted, is caught so that one bad field
            // does not abort the whole deserialization.
            try
            {
                // SerializationInfo.GetValue returns object, so the result is cast to T; for the
                // int and long fields this unboxes the value.
                return (T)((object)e.GetValue(o, typeof(T)));
            }
            catch (Exception e2)
            {
                // Logs the exception with the message 系统异常 through the logger obtained for this
                // instance, so failures are recorded while deserialization carries on.
                Logger.Logger.GetLogger(this).Error("系统异常", e2);
                // default(T) is 0 for the int and long fields and null for the string fields and
                // LocalOrderExtend.
                return default(T);
            }
        }
        #endregion
    }
}
