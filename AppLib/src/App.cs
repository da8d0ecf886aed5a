using System.IO;
using Tools;

namespace AppLib
{
    /// <summary>
    /// 本地应用包
    /// </summary>
    public class App
    {
        public string Id { get; set; }
        public string Md5 { get; set; }
        public string Name { get; set; }
        public string PackageName { get; set; }
        public string Path { get; set; }
        public string Version { get; set; }
        public double Rate { get; set; }
        public long Size { get; set; }
        public string Icon { get; set; }

        /// <summary>
        /// 由本地apk文件创建；文件不存在或为空时返回null
        /// </summary>
        /// <param name="apkPath">apk路径</param>
        /// <param name="id">应用id</param>
        /// <param name="rate">应用推荐值</param>
        public static App CreateApp(string apkPath, string id, double rate)
        {
            FileInfo file = new FileInfo(apkPath);
            if (!file.Exists || file.Length == 0)
            {
                return null;
            }
            App app = new App();
            app.Id = id;
            app.Rate = rate;
            app.Path = file.FullName;
            app.Size = file.Length;
            app.Name = System.IO.Path.GetFileNameWithoutExtension(apkPath);
            app.Md5 = MD5Helper.GetMd5OfFile(apkPath);
            return app;
        }

        /// <summary>
        /// apk在磁盘上的路径
        /// </summary>
        public string GetApkPath()
        {
            return Path;
        }
    }
}
