using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using AssistantDataProvider;
using Xunit;

namespace Tests.AssistantDataProvider
{
    [Collection("AssistantDataProvider")]
    public class OrderOutboxTests
    {
        private readonly ServerFixture mFixture;

        public OrderOutboxTests(ServerFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void LocalOrderIsKeptInTheOutbox()
        {
            LocalOrder order = new LocalOrder { WORK_ORDER_ID = "SAMP_LOCAL_1", PAY_RATE = 5, SUCCEE_APPS = "12:34", MOBILE_NUM = "13800000005" };
            order.OrderExtend.IsSilentOrder = true;

            OrderOutbox.GetInstance().Add(order);

            string file = Assert.Single(Directory.GetFiles(Path.Combine(mFixture.WorkDir, "OrderOutbox")));
            using (FileStream stream = File.OpenRead(file))
            {
                LocalOrder kept = (LocalOrder)new BinaryFormatter().Deserialize(stream);
                Assert.Equal("SAMP_LOCAL_1", kept.WORK_ORDER_ID);
                Assert.Equal(5, kept.PAY_RATE);
                Assert.Equal("12:34", kept.SUCCEE_APPS);
                Assert.Equal(1, kept.IS_OFFLINE_ORDER);
                Assert.True(kept.OrderExtend.IsSilentOrder);
            }
        }
    }
}
