using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AssistantDataProvider;
using AssistantDataProvider.seltetroDataSetTableAdapters;
using WebDataType;
using Xunit;

namespace Tests.AssistantDataProvider
{
    /// <summary>
    /// The SOAP operations, each group through WebDataProvider against the server stand-in.
    /// </summary>
    [Collection("AssistantDataProvider")]
    public class WebDataProviderTests
    {
        private readonly ServerFixture mFixture;

        private readonly WebDataProvider mWeb = WebDataProvider.GetInstance();

        public WebDataProviderTests(ServerFixture fixture)
        {
            mFixture = fixture;
        }

        private static T Await<T>(Action<Action<T>> start)
        {
            TaskCompletionSource<T> done = new TaskCompletionSource<T>();
            start(done.SetResult);
            Assert.True(done.Task.Wait(20000));
            return done.Task.Result;
        }

        private string DataText(string name)
        {
            return File.ReadAllText(mFixture.Server.DataFile(name));
        }

        [Fact]
        public void PhoneModelFromServer()
        {
            PhoneInfo info = mWeb.getPhoneInfo("VID_18D1&PID_4EE2", null);

            Assert.Equal("LGE_NEXUS5", info.mobileInfo.MODEL_ID);
            Assert.Equal(mFixture.Server.BaseUrl + "files/drivers/GoogleUsbDriver.exe", info.driverInfo.DRIVER_DL_ADDR);
            Assert.Same(PhoneInfo.NOT_SUPPORTED_PHONEINFO, mWeb.getPhoneInfo(null, "No Such Phone"));
        }

        [Fact]
        public void UpgradableAppsForAModel()
        {
            AppTransferReq req = new AppTransferReq { MODEL_ID = "LGE_NEXUS5", ORG_MODEL_ID = "LGE_NEXUS5" };
            req.APP_QRY_LIST = new List<SrcAppInfo>
            {
                new SrcAppInfo { SEQ_ID = "0", APP_NAME = "Weibo", APP_IDMARK = "com.sina.weibo" },
                new SrcAppInfo { SEQ_ID = "1", APP_NAME = "Other", APP_IDMARK = "com.example.other" },
            };

            AppTransferRsp rsp = Assert.IsType<AppTransferRsp>(Await<BaseRsp>(cb => mWeb.queryAppTranferAsync(req, r => cb(r))));

            Assert.Equal(new[] { 1, 0 }, rsp.APP_INFO_LIST.Select(a => a.QRY_RET));
            Assert.Equal("8.5.0", rsp.APP_INFO_LIST[0].APP_VER);
            Assert.Equal("T1003", rsp.APP_INFO_LIST[0].APP_TEMPLATE_ID);
        }

        [Fact]
        public void WorkOrderIsCreatedOnceAndCompleted()
        {
            OrderInfo order = new OrderInfo { CUST_NAME = "Li Lei", MODEL_ID = "LGE_NEXUS5", IMEI = "356938035643809", OPER_USER_ID = "9001" };

            CreateOrderRsp created = Await<CreateOrderRsp>(cb => mWeb.create_order(order, r => cb(r)));
            string id = created.WORK_ORDER_ID;
            Assert.StartsWith(TerminalState.ORDER_APPLY_DOWNLOAD_SAMP, id);
            Assert.Equal(TerminalState.ERROR_ID_SUCCEED, created.ERROR_ID);
            // Creating it again is reported as done: the order exists.
            Assert.Equal(TerminalState.ERROR_ID_WORKORDER_EXIST, mWeb.createOrder(order, id).ERROR_ID);

            Assert.True(Await<bool>(cb => mWeb.complete_order(id, "9001", r => cb(r))));
            Assert.False(Await<bool>(cb => mWeb.complete_order("NO_SUCH_ORDER", "9001", r => cb(r))));
            Assert.Contains(id + "\tSTATE_51\t", DataText("workorders.txt"));
        }

        [Fact]
        public void DownloadAndInstallStatisticsAreRecorded()
        {
            UpdateAppDlTimeReq downloads = new UpdateAppDlTimeReq { WORK_ORDER_ID = "SAMP_STAT_1" };
            downloads.addAppId("12");
            StatisticsAppInstallReq installs = new StatisticsAppInstallReq { WORK_ORDER_ID = "SAMP_STAT_1" };
            installs.addSucceeAppId("12");

            Assert.Equal(TerminalState.ERROR_ID_SUCCEED, mWeb.UpdateDlTime(downloads).ERROR_ID);
            Assert.Equal(TerminalState.ERROR_ID_SUCCEED, mWeb.StatisticsAppInstall(installs).ERROR_ID);
            Assert.Contains("updateAppDownloadTime\tSAMP_STAT_1\t", DataText("statistics.txt"));
            Assert.Contains("dealAppSetupResult\tSAMP_STAT_1\t", DataText("statistics.txt"));
        }

        [Fact]
        public void MmOrdersAreFetchedKeptInTheOutboxAndReported()
        {
            MMOrderRsp fetched = mWeb.GetMmzsData(MMOrderReq.GetInstance());
            Assert.Equal(new[] { "MM0001", "MM0002" }, fetched.DATA_LIST.Select(d => d.ID));
            MMOrderOutbox outbox = MMOrderOutbox.GetInstance();
            fetched.DATA_LIST.ForEach(outbox.Add);
            outbox.MarkAsSuccessful("MM0001");
            outbox.MarkAsFailed("MM0002", "E01", "install failed");

            MMOrderResultReq result = new MMOrderResultReq { VERIFY_CODE = Guid.NewGuid().ToString() };
            result.DATA_LIST = new List<MMOrderResutlData>
            {
                new MMOrderResutlData { ID = "MM0001", RESULT_CODE = "0" },
                new MMOrderResutlData { ID = "MM0002", RESULT_CODE = "E01", ERR_INFO = "install failed" },
            };
            Assert.Equal(TerminalState.ERROR_ID_SUCCEED, mWeb.PutMmzsResult(result).ERROR_ID);
            outbox.Clear("MM0001", true);

            seltetroDataSet.OrderRow open = Assert.Single(outbox.GetNotCleardOrders());
            Assert.Equal("13800000002", outbox.Row2Order(open).PHONE);
            seltetroDataSet.OrderDataTable stored = new seltetroDataSet().Order;
            new OrderTableAdapter().Fill(stored);
            Assert.Equal(new[] { "SUCCESSFUL_CLEARED", "FAILED" }, stored.Select("", "ID").Select(r => r["MARK_STATE"]));
            Assert.Equal("E01", stored.Select("ID = 'MM0002'")[0]["F0"]);
            Assert.Empty(mWeb.GetMmzsData(MMOrderReq.GetInstance()).DATA_LIST);
        }

        [Fact]
        public void FlowReportsAreSent()
        {
            PutFlowGiveDataReq give = new PutFlowGiveDataReq { VERIFY_CODE = "v1" };
            give.DATA_LIST = new List<PutFlowGiveDataReqData> { new PutFlowGiveDataReqData { PHONE_NUM = "13800000003", PACKAGE_COMMAND = "LL10" } };
            PutFlowClickDataReq click = new PutFlowClickDataReq { VERIFY_CODE = "v2" };
            click.DATA_LIST = new List<PutFlowClickDataReqData> { new PutFlowClickDataReqData { PHONE_NUM = "13800000004", PACKAGE_COMMAND = "LL20" } };

            Assert.Equal(TerminalState.ERROR_ID_SUCCEED, mWeb.PutFlowGiveData(give).ERROR_ID);
            Assert.True(Await<bool>(cb => mWeb.PutFlowGiveDataAsync(give, cb)));
            Assert.Equal(TerminalState.ERROR_ID_SUCCEED, mWeb.PutFlowClickData(click).ERROR_ID);
            Assert.Equal(3, File.ReadAllLines(mFixture.Server.DataFile("flow_reports.txt")).Length);
        }

        [Fact]
        public void UnknownModelIsReported()
        {
            RepUnkownModelReq req = new RepUnkownModelReq { VENDOR_NAME = "Acme", MODEL_NAME = "Acme X1", HID = "USB\\VID_1234&PID_0001" };

            Assert.True(Await<bool>(cb => mWeb.RepUnknownModelAsync(req, r => cb(r))));
            Assert.Contains("Acme X1", DataText("unknown_models.txt"));
        }

        [Fact]
        public void UpgradePackagesForAModel()
        {
            GetUpdatePackageRsp rsp = Assert.IsType<GetUpdatePackageRsp>(mWeb.getUpdatePackageRsp("LGE_NEXUS5"));

            UpgradePackageInfo package = Assert.Single(rsp.UPGRADE_PACKAGE_LIST);
            string file = mFixture.Server.DataFile(Path.Combine("files", "upgrade", "nexus5_6.0.1.zip"));
            Assert.Equal(mFixture.Server.BaseUrl + "files/upgrade/nexus5_6.0.1.zip", package.PG_DL_ADDR);
            Assert.Equal(Tools.MD5Helper.GetMd5OfFile(file), package.PG_FILE_MD5_VALUE);
            Assert.Equal(TerminalState.ERROR_ID_NOTSUPPORT_MOBILE, mWeb.getUpdatePackageRsp("NO_SUCH_MODEL").ERROR_ID);
        }
    }
}
