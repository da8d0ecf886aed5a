using System.Globalization;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 交给页面的提示文字
    /// </summary>
    public static class Language
    {
        public static class Lang
        {
            public const string InvalidKeyfile = "无效的密钥文件";
            public const string FirmwareSavePathIsEmpty = "固件保存路径为空";
            public const string TheKeyFileDoesNotExist = "密钥文件不存在";
            public const string FolderNotExist = "文件夹不存在";
            public const string FileNotExist = "文件不存在";
        }
    }

    /// <summary>
    /// 页面本地存储的语言代码
    /// </summary>
    public static class Localizer
    {
        /// <summary>
        /// 语言和国家合成区域代码（如zh-CN），不认识时为null
        /// </summary>
        public static string GetLocalStorageCode(string language, string country)
        {
            try
            {
                return CultureInfo.GetCultureInfo(language + "-" + country).Name;
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }
    }
}
