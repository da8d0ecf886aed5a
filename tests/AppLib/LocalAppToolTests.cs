using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppLib;
using Tools;
using Xunit;

namespace Tests.AppLib
{
    public class LocalAppToolTests
    {
        [Fact]
        public void AppsAreListedFetchedAndDeleted()
        {
            string root = Path.Combine(Path.GetTempPath(), "applib-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "games"));
            File.WriteAllText(Path.Combine(root, "games", "a.apk"), "apk a");
            File.WriteAllText(Path.Combine(root, "b.apk"), "apk b");
            File.WriteAllText(Path.Combine(root, "b.apk.part"), "apk");
            File.WriteAllText(Path.Combine(root, "c.apk.part"), "apk c");
            LocalAppTool.SetAppRootPath(root);

            List<App> apps = LocalAppTool.GetLocalApps();

            Assert.Equal(new[] { "a", "b", "c.apk" }, apps.Select(a => a.Name).OrderBy(n => n).ToArray());
            string md5 = MD5Helper.GetMd5OfFile(Path.Combine(root, "games", "a.apk"));
            Assert.Null(LocalAppTool.FetchLocalApp("/games/a.apk", "0", "1", 0));
            Assert.Throws<ArgumentException>(() => LocalAppTool.FetchLocalApp("../a.apk", md5, "1", 0));
            App app = LocalAppTool.FetchLocalApp("/games/a.apk", md5, "1", 4.5);
            Assert.Equal(Path.Combine(root, "games", "a.apk"), app.GetApkPath());

            LocalAppTool.DeleteLocalApp(new List<App> { app });

            Assert.False(Directory.Exists(Path.Combine(root, "games")));
            Assert.Equal(2, LocalAppTool.GetLocalApps().Count);
        }
    }
}
