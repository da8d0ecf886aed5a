using Microsoft.Win32;

namespace Tools
{
    /// <summary>
    /// Windows驱动签名策略：HKCU\Software\Policies\Microsoft\Windows NT\Driver Signing，BehaviorOnFailedVerify
    /// （0 = 忽略，1 = 警告）；安装手机驱动时忽略，退出时恢复警告
    /// </summary>
    public static class DriverPolicy
    {
        private const string DriverSigningKey = @"Software\Policies\Microsoft\Windows NT\Driver Signing";

        public static void SettingDriverPolicy(bool ignore)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(DriverSigningKey))
            {
                key.SetValue("BehaviorOnFailedVerify", ignore ? 0 : 1, RegistryValueKind.DWord);
            }
        }
    }
}
