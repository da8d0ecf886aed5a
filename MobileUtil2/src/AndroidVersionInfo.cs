namespace MobileUtil2
{
    /// <summary>
    /// 安卓手机的系统版本：SDK级别（ro.build.version.sdk）和版本号（ro.build.version.release）
    /// </summary>
    public class AndroidVersionInfo
    {
        public int Sdk { get; set; }

        public string Release { get; set; }
    }
}
