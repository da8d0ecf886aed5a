namespace WelraLix
{
    /// <summary>
    /// 订单机器人的命令：SDK销毁时停止
    /// </summary>
    public class OrderRobotCommand
    {
        private static readonly OrderRobotCommand sInstance = new OrderRobotCommand();

        private OrderRobotCommand()
        {
        }

        public static OrderRobotCommand GetInstance()
        {
            return sInstance;
        }

        /// <summary>
        /// 停止订单机器人；项目中没有启动它的代码，所以这里只记下日志
        /// </summary>
        public void Stop()
        {
            Logger.Logger.GetLogger(this).Info("订单机器人停止");
        }
    }
}
