namespace MobileBaseLib
{
    /// <summary>
    /// 电池信息
    /// </summary>
    public class BatteryInformation
    {
        /// <summary>
        /// 电量百分比，未知时为 -1
        /// </summary>
        public int Level { get; set; }

        public string Status { get; set; }

        public string Health { get; set; }
    }
}
