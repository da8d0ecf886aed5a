namespace MobileBaseLib
{
    /// <summary>
    /// 列应用时的应用类型，取值同 VelrinixClient.ListMobileApps 的 type（"all" 为全部）
    /// </summary>
    public static class SpecialPackageName
    {
        public const string USER_APP = "user";
        public const string SYSTEM_APP = "sys";
    }
}
