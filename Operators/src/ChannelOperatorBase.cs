using System;
using System.Runtime.Serialization;

namespace Operators
{
    /// <summary>
    /// 渠道操作员资料：渠道、操作员编号和名称、客户名称；可序列化
    /// </summary>
    [Serializable()]
    internal class ChannelOperatorBase : ISerializable
    {
        public string LEV_CHANNEL_ID { get; set; }
        public string OPER_USER_ID { get; set; }
        public string OPER_USER_NAME { get; set; }
        public string CUST_NAME { get; set; }

        public ChannelOperatorBase()
        {
        }

        protected ChannelOperatorBase(SerializationInfo info, StreamingContext context)
        {
            LEV_CHANNEL_ID = info.GetString("LEV_CHANNEL_ID");
            OPER_USER_ID = info.GetString("OPER_USER_ID");
            OPER_USER_NAME = info.GetString("OPER_USER_NAME");
            CUST_NAME = info.GetString("CUST_NAME");
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("LEV_CHANNEL_ID", LEV_CHANNEL_ID);
            info.AddValue("OPER_USER_ID", OPER_USER_ID);
            info.AddValue("OPER_USER_NAME", OPER_USER_NAME);
            info.AddValue("CUST_NAME", CUST_NAME);
        }
    }
}
