using System.Collections.Generic;
using System.IO;
using Tools;
using VELRINIX.BLL;
using Xunit;

namespace Tests.VELRINIXBLL
{
    public class JsonConverterTests
    {
        private static readonly string SaveDir = Path.Combine(Path.GetTempPath(), "velrinixbll-tests");

        [Fact]
        public void AppJsonBecomesAppNoMatchAndIconTasks()
        {
            AppJsonConverter.Init("http://127.0.0.1:1/xfolder/", SaveDir);
            string json = "{dlPackageInfo:{id:'p1',exInfo:'px'},dlAppInfo:["
                + "{id:'t1',appid:'a1',taskId:'7',match:'1',md5:'abc',appIdmark:'com.a',url:'apps/a.apk.lx',path:'/apps/a.apk.lx',iconUrl:'http://i/a.png',appname:'A'},"
                + "{id:'t2',taskId:'8',match:'0',md5:'def',url:'b.apk',path:'b.apk'},"
                + "{id:'t3',taskId:'9',match:'1',md5:'ghi',url:'c.apk',path:'../../c.apk'}]}";

            List<NewTask> apps, noMatch, icons;
            string packageId, packageExInfo, error;
            AppJsonConverter.Parse(json, out apps, out noMatch, out icons, out packageId, out packageExInfo, out error);

            Assert.Null(error);
            Assert.Equal("p1", packageId);
            NewTask app = Assert.Single(apps);
            Assert.Equal("http://127.0.0.1:1/xfolder/apps/a.apk.lx", app.URL);
            Assert.Equal(Path.Combine(SaveDir, "apps", "abc.apk.lx"), app.FilePath);
            Assert.Equal(NewTask.DownloadTaskType.App, app.TaskType);
            Assert.Equal("com.a", app.PackageName);
            Assert.Equal("7-icon", app.IconTaskId);
            Assert.Equal("8", Assert.Single(noMatch).ID);
            NewTask icon = Assert.Single(icons);
            Assert.Equal(NewTask.DownloadTaskType.Icon, icon.TaskType);
            Assert.Equal(icon.TempFilePos.TmpFilePath, app.IconTempFilePos.TmpFilePath);
        }

        [Fact]
        public void ResourceJsonBecomesTasksAndEscapingNameIsDropped()
        {
            ResourceJsonConverter.Init("http://127.0.0.1:1/xfolder/", SaveDir);
            string json = "[{dataId:'d1',taskId:'1',resourceType:'firmware',url:'http://f/rom.zip',filename:'rom.zip',md5:'m1'},"
                + "{dataId:'d2',taskId:'2',resourceType:'music',url:'http://f/s.mp3',filename:'s.mp3',md5:'m2',icon:'http://f/s.png'},"
                + "{dataId:'d3',taskId:'3',resourceType:'music',url:'http://f/x.mp3',filename:'../x.mp3',md5:'m3'}]";

            List<NewTask> resources, icons;
            string error;
            ResourceJsonConverter.Parse(json, out resources, out icons, out error);

            Assert.Null(error);
            Assert.Equal(2, resources.Count);
            Assert.Equal(NewTask.DownloadTaskType.Firmware, resources[0].TaskType);
            Assert.Equal(NewTask.DownloadPriorityType.High, resources[0].PriorityType);
            Assert.Equal(NewTask.DownloadTaskType.Music, resources[1].TaskType);
            Assert.Equal(Path.Combine(SaveDir, "s.mp3"), resources[1].FilePath);
            Assert.Equal("2-icon", Assert.Single(icons).ID);
        }

        [Fact]
        public void ParseBeforeInitIsAnError()
        {
            AppJsonConverter.Init(null, SaveDir);
            List<NewTask> apps, noMatch, icons;
            string packageId, packageExInfo, error;
            AppJsonConverter.Parse("{dlAppInfo:[]}", out apps, out noMatch, out icons, out packageId, out packageExInfo, out error);

            Assert.NotNull(error);
            Assert.Null(apps);
        }
    }
}
