using System;
using System.Collections.Generic;
using System.IO;

namespace ClientUtils
{
    /// <summary>
    /// 本地配置文件（web 配置文件旁的 .cfg）：每行一项“键=值”，空行和 # 开头的行不算
    /// </summary>
    public static class LocalConfig
    {
        /// <summary>
        /// 读出配置文件的所有项；文件读不了时返回 null
        /// </summary>
        public static Dictionary<string, string> GetLocalConfigInfo(string path)
        {
            try
            {
                Dictionary<string, string> config = new Dictionary<string, string>();
                foreach (string line in File.ReadAllLines(path))
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0 && !line.TrimStart().StartsWith("#"))
                    {
                        config[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                    }
                }
                return config;
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(typeof(LocalConfig)).Error("读取本地配置文件失败：" + path, e);
                return null;
            }
        }
    }
}
