using System;
using iPhoneMedia;
using Xunit;

namespace Tests.iPhoneMedia
{
    [Collection("AssistantDataProvider")]
    public class MobleServiceTests
    {
        /// <summary>
        /// Without Apple's device support in the registry (as here), the service marks its
        /// environment not ready and reports no iPhone, even with one attached.
        /// </summary>
        [Fact]
        public void WithoutAppleSupportNoIphoneIsReported()
        {
            using (FakeIphone phone = new FakeIphone())
            {
                MobleService service = MobleService.Instance();
                string reported = null;
                service.NewsIphoen = (device, udid) => reported = udid;

                service.OpenService();

                Assert.False(service.m_evnInited);
                Assert.Null(reported);
            }
        }
    }
}
