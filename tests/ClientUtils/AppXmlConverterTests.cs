using System.Collections.Generic;
using ClientUtils;
using Xunit;

namespace Tests.ClientUtils
{
    public class AppXmlConverterTests
    {
        [Fact]
        public void BundleXmlGivesOneServerAppPerApp()
        {
            List<ServerAppInfo> apps = AppXmlConverter.Parse(
                "<AppInstall><Apps><App><match>1</match><name>Notes</name><id>501</id><templateId>T9</templateId><size>2048</size>"
                + "<type>1.2</type><url>http://127.0.0.1/files/apps/notes.apk</url><apk_path>/apps/notes.apk</apk_path>"
                + "<md5>0cc175b9c0f1b6a831c399e269772661</md5><rate>4</rate></App><App><match>0</match></App></Apps></AppInstall>");

            Assert.Equal(2, apps.Count);
            ServerAppInfo app = apps[0];
            Assert.True(app.IsMatch);
            Assert.Equal("Notes", app.AppName);
            Assert.Equal("501", app.AppIdForOrder);
            Assert.Equal("T9", app.AppId);
            Assert.Equal("2048", app.Size);
            Assert.Equal("1.2", app.Version);
            Assert.Equal("http://127.0.0.1/files/apps/notes.apk", app.URL);
            Assert.Equal("/apps/notes.apk", app.RelativePath);
            Assert.Equal("0cc175b9c0f1b6a831c399e269772661", app.MD5);
            Assert.Equal(4.0, app.Rate);
            Assert.False(apps[1].IsMatch);
            Assert.Null(AppXmlConverter.Parse("<AppInstall><Apps><App>"));
        }
    }
}
