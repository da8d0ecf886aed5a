using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UserLogin;
using WebServer;
using Xunit;

namespace Tests.UserLogin
{
    /// <summary>
    /// LoginManager is a singleton, so its tests run one at a time.
    /// </summary>
    [Collection("LoginManager")]
    public class LoginManagerTests
    {
        /// <summary>
        /// The host's HTTP GET: a plain WebClient download, reported as (error, body).
        /// </summary>
        private static void HttpGet(string url, Action<object, string> info)
        {
            string body;
            try
            {
                WebClient client = new WebClient();
                client.Encoding = Encoding.UTF8;
                body = client.DownloadString(url);
            }
            catch (Exception ex)
            {
                info(ex, null);
                return;
            }
            info(null, body);
        }

        [Fact]
        public void PageUserJsonIsHeld()
        {
            string json = "{\"userInfo\":{\"user\":{\"fOperUserId\":\"9001\",\"userName\":\"shop01\",\"staffCode\":\"S01\",\"regionId\":\"571\","
                + "\"channelId\":\"C88\",\"channel\":{\"channelName\":\"Store\"}},\"cpStaff\":{\"id\":\"77\",\"staffName\":\"Li\",\"userName\":\"staff01\"}}}";

            Assert.True(LoginManager.GetInstance().SetLoginInfo(json));

            LoginInfo info = LoginManager.GetInstance().GetLoginInfo();
            Assert.Equal("C88", info.UserInfo.channelid);
            Assert.Equal("9001", info.UserInfo.operuserid);
            Assert.Equal("shop01", info.UserInfo.username);
            Assert.Equal("571", info.UserInfo.regionid);
            Assert.Equal("S01", info.UserInfo.staffcode);
            Assert.Equal("Store", info.UserInfo.channelname);
            Assert.Equal("77", info.StaffInfo.staffId);
        }

        [Fact]
        public void BadUserJsonClearsProfileButKeepsExtendInfo()
        {
            LoginManager manager = LoginManager.GetInstance();
            manager.SetLoginInfo("{\"userInfo\":{\"user\":{\"userName\":\"shop01\"}}}");
            manager.GetLoginInfo().ExtendInfo["k"] = "v";

            Assert.False(manager.SetLoginInfo("{not json"));

            Assert.Null(manager.GetLoginInfo().UserInfo);
            Assert.Equal("v", manager.GetLoginInfo().ExtendInfo["k"]);
        }

        [Fact]
        public void OnlineLoginStopsAtHiddenLoginConfig_HandlerGetsNullUrl()
        {
            string askedUrl = "none";
            object error = null;
            LoginInfo result = null;
            LoginManager.GetInstance().BeginHttpGetHandler = (url, info) => { askedUrl = url; HttpGet(url, info); };

            LoginManager.GetInstance().BeginLogin("shop01", "staff01", "pw", "1", "1.0", (e, i) => { error = e; result = i; });

            Assert.Null(askedUrl);
            Assert.IsType<ArgumentNullException>(error);
            Assert.Null(result);
        }

        [Fact]
        public void LogoutStopsAtHiddenLoginConfig_HandlerGetsNullUrl()
        {
            string askedUrl = "none";
            object error = null;
            LoginManager.GetInstance().BeginHttpGetHandler = (url, info) => { askedUrl = url; HttpGet(url, info); };

            LoginManager.GetInstance().BeginLogout(e => error = e);

            Assert.Null(askedUrl);
            Assert.IsType<ArgumentNullException>(error);
        }

        [Fact]
        public void OfflineLoginFromSavedCache_RightPasswordOnly()
        {
            string oldDir = Directory.GetCurrentDirectory();
            string dir = Path.Combine(Path.GetTempPath(), "userlogin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            try
            {
                LoginInfo online = new LoginInfo();
                online.UserInfo = new UserInfo { username = "shop01", operuserid = "9001", channelid = "C88" };
                online.StaffInfo = new StaffInfo { userName = "staff01", staffId = "77" };
                OfflineLoginUtils.saveUserLoginInfo(new OfflineLoginInfo(online, "p&ss<1>"));
                Assert.True(File.Exists("UserLoginInfos.es"));
                Assert.DoesNotContain("staff01", File.ReadAllText("UserLoginInfos.es"));
                OfflineLoginUtils.Init();

                Tuple<object, LoginInfo> right = LoginOffline("p&ss<1>");
                Tuple<object, LoginInfo> wrong = LoginOffline("p&ss");

                Assert.Null(right.Item1);
                Assert.True(right.Item2.IsLoginSuccess);
                Assert.Equal("9001", right.Item2.UserInfo.operuserid);
                Assert.Equal("C88", right.Item2.UserInfo.channelid);
                Assert.Equal("77", right.Item2.StaffInfo.staffId);
                Assert.Equal("密码错误", wrong.Item1);
                Assert.Null(wrong.Item2);

                // A later online login with a changed password replaces the saved one.
                OfflineLoginUtils.saveUserLoginInfo(new OfflineLoginInfo(online, "n3w pass"));
                OfflineLoginUtils.Init();
                Assert.Null(LoginOffline("n3w pass").Item1);
                Assert.Equal("密码错误", LoginOffline("p&ss<1>").Item1);
            }
            finally
            {
                Directory.SetCurrentDirectory(oldDir);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// A saved list gives back its values as they were, nullable ones too.
        /// </summary>
        [Fact]
        public void SavedListComesBackUnchanged()
        {
            Saved saved = SerializeUtils.DeserializeList<Saved>(SerializeUtils.Serialize(new List<Saved> { new Saved { Name = "a&b <c>", Count = 3 } }))[0];
            Assert.Equal("a&b <c>", saved.Name);
            Assert.Equal(3, saved.Count);
        }

        public class Saved
        {
            public string Name { get; set; }

            public int? Count { get; set; }
        }

        private static Tuple<object, LoginInfo> LoginOffline(string password)
        {
            TaskCompletionSource<Tuple<object, LoginInfo>> done = new TaskCompletionSource<Tuple<object, LoginInfo>>();
            LoginManager.GetInstance().BeginLoginOffline("shop01", "staff01", password, "1", "1.0", (e, i) => done.SetResult(Tuple.Create(e, i)));
            Assert.True(done.Task.Wait(10000));
            return done.Task.Result;
        }

        [Fact]
        public void StaffTokenLoginAgainstServer_KnownAccountOnly()
        {
            string data = Path.Combine(Path.GetTempPath(), "webserver-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "/data"))
            {
                File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            }
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server server = Server.Start(port, data);
            string oldUrl = LoginManager.StaffTokenUrl;
            try
            {
                LoginManager.StaffTokenUrl = server.BaseUrl + "token";
                LoginManager.GetInstance().BeginHttpGetHandler = HttpGet;
                object error = null;
                LoginInfo info = null;

                LoginManager.GetInstance().BeginStaffLogin("staff01", (e, i) => { error = e; info = i; });
                Assert.Null(error);
                Assert.Equal("staff01", info.ExtendInfo["SecureAccout"]);
                Assert.Contains("7c1e0a52-staff01-cp", info.ExtendInfo["SecureToken"]);

                LoginManager.GetInstance().BeginStaffLogin("nobody", (e, i) => { error = e; info = i; });
                Assert.Null(info);
                Assert.Equal("请求获取账号token失败：0,account not found", error);
            }
            finally
            {
                LoginManager.StaffTokenUrl = oldUrl;
                server.Stop();
                Directory.Delete(data, true);
            }
        }
    }
}
