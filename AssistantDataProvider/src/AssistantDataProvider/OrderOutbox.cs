using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace AssistantDataProvider
{
    /// <summary>
    /// 离线订单发件箱：每个订单序列化为 OrderOutbox 目录（当前目录下）中的一个文件，保存到发送为止
    /// </summary>
    public class OrderOutbox
    {
        private static readonly object mKey = new object();

        private static OrderOutbox mInstance;

        private string mDir
        {
            get { return Path.Combine(Environment.CurrentDirectory, "OrderOutbox"); }
        }

        public static OrderOutbox GetInstance()
        {
            lock (mKey)
            {
                if (mInstance == null)
                {
                    mInstance = new OrderOutbox();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// 保存一个离线订单
        /// </summary>
        public void Add(LocalOrder order)
        {
            lock (mKey)
            {
                Directory.CreateDirectory(mDir);
                string file = Path.Combine(mDir, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N") + ".order");
                using (FileStream stream = File.Create(file))
                {
                    new BinaryFormatter().Serialize(stream, order);
                }
                Logger.Logger.GetLogger(this).Info("order saved to outbox: " + file);
            }
        }
    }
}
