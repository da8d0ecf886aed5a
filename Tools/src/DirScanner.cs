using System.IO;

namespace Tools
{
    /// <summary>
    /// 递归遍历目录下的文件
    /// </summary>
    public static class DirScanner
    {
        /// <summary>
        /// 找到一个文件时调用；返回 false 停止遍历
        /// </summary>
        public delegate bool OnFileFoundAndIsToGoOn(string filePath);

        public static bool scan(string dirPath, OnFileFoundAndIsToGoOn onFileFound)
        {
            return scan(new DirectoryInfo(dirPath), onFileFound);
        }

        /// <summary>
        /// 先遍历本目录的文件，再遍历子目录；返回是否遍历完
        /// </summary>
        public static bool scan(DirectoryInfo folder, OnFileFoundAndIsToGoOn onFileFound)
        {
            foreach (FileInfo file in folder.GetFiles())
            {
                if (!onFileFound(file.FullName))
                {
                    return false;
                }
            }
            foreach (DirectoryInfo dir in folder.GetDirectories())
            {
                if (!scan(dir, onFileFound))
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// 运行开关
    /// </summary>
    public static class Debug
    {
        /// <summary>
        /// 是否在自动化测试中运行
        /// </summary>
        public static bool isAutoTest = false;
    }
}
