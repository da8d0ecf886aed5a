using System.Data.SQLite;
using System.IO;
using System.Threading;
using AssistantDataProvider;
using Xunit;

namespace Tests.AssistantDataProvider
{
    /// <summary>
    /// Phone models looked up in the local database, which init() fills from the server's dataset.
    /// </summary>
    [Collection("AssistantDataProvider")]
    public class LocalDataProviderTests
    {
        private const string NEXUS5_USB_ID = "VID_18D1&PID_4EE2";

        private readonly ServerFixture mFixture;

        public LocalDataProviderTests(ServerFixture fixture)
        {
            mFixture = fixture;
        }

        /// <summary>
        /// Runs init() when nothing is imported yet and waits until a model can be found. Lookups
        /// wait for the version first: a miss is cached, except while the import runs.
        /// </summary>
        private static LocalDataProvider Imported()
        {
            LocalDataProvider provider = LocalDataProvider.getInstance();
            if (MobileDatabase.getInstance().getVersion() == "")
            {
                provider.init();
            }
            ServerFixture.WaitUntil(() => MobileDatabase.getInstance().getVersion() != "");
            ServerFixture.WaitUntil(() => provider.getPhoneInfo(NEXUS5_USB_ID, null) != PhoneInfo.NOT_SUPPORTED_PHONEINFO);
            return provider;
        }

        [Fact]
        public void ModelsAreFoundByUsbIdAndNameAfterImport()
        {
            LocalDataProvider provider = Imported();

            Assert.Equal("LGE_NEXUS5", provider.getPhoneInfo(NEXUS5_USB_ID, null).mobileInfo.MODEL_ID);
            Assert.Equal("SAMSUNG_G9200", provider.getPhoneInfo(null, "Galaxy S6").mobileInfo.MODEL_ID);
            Assert.Same(PhoneInfo.NOT_SUPPORTED_PHONEINFO, provider.getPhoneInfo("VID_FFFF&PID_0001", null));
            Assert.Same(PhoneInfo.NOT_SUPPORTED_PHONEINFO, provider.getPhoneInfo(null, "No Such Phone"));
        }

        [Fact]
        public void DatasetIsReplacedOnlyWhenTheServerHasANewerOne()
        {
            LocalDataProvider provider = Imported();
            string version = MobileDatabase.getInstance().getVersion();
            string connection = "Data Source=" + Path.Combine(mFixture.WorkDir, "MobileData", "esapp.db");
            int count = MobileDatabase.getInstance().getMobileModelCount();
            SQLiteCommand insert = new SQLiteCommand("insert into MOBILE_DETAIL (MODEL_ID) values (@id)");
            insert.Parameters.AddWithValue("@id", "LOCAL_ONLY");
            SQLiteUtil.ExecuteNonQuery(connection, insert);

            // Same version on the server: the local rows stay as they are.
            provider.init();
            Thread.Sleep(1500);
            Assert.Equal(count + 1, MobileDatabase.getInstance().getMobileModelCount());

            // A new model on the server gives a new dataset, which replaces the local rows, and a
            // model not found before is found once the new dataset is in.
            Assert.Same(PhoneInfo.NOT_SUPPORTED_PHONEINFO, provider.getPhoneInfo("VID_2717&PID_FF68", null));
            File.AppendAllText(mFixture.Server.DataFile("models.csv"),
                "XIAOMI_MI4,MI 4LTE,VID_2717&PID_FF68,USB\\VID_2717&PID_FF68,2717,Xiaomi,Android,DRV_XIAOMI,Xiaomi USB Driver,XiaomiUsbDriver.exe,Drivers\\Xiaomi,drivers/XiaomiUsbDriver.exe\n");
            provider.init();
            ServerFixture.WaitUntil(() => MobileDatabase.getInstance().getVersion() != version);
            ServerFixture.WaitUntil(() => provider.getPhoneInfo("VID_2717&PID_FF68", null) != PhoneInfo.NOT_SUPPORTED_PHONEINFO);
            Assert.Equal(count + 1, MobileDatabase.getInstance().getMobileModelCount());
            Assert.Equal("Xiaomi", provider.getPhoneInfo("VID_2717&PID_FF68", null).mobileInfo.VENDOR_NAME);
        }
    }
}
