using Xunit;

namespace Tests.NewAndroidConnectionGui
{
    /// <summary>
    /// The connection wizard's status messages for an Android phone, as the page receives them
    /// through CallJSMethedHandler (a JSON array whose entry holds the status name). A connected
    /// phone is looked up in the local phone data, whose singletons keep the paths of the first
    /// user, so these share the fixture of the AssistantDataProvider tests.
    /// </summary>
    [Collection("AssistantDataProvider")]
    public class HtmlConnectionWizardTests
    {
        [Fact]
        public void ConnectingPhoneReportsItsStepsAndConnectsThePhoneObject()
        {
            using (WizardPhone phone = new WizardPhone("device"))
            {
                Assert.True(phone.Saw("PiPeplineEnd", "GettingMobileInfo", "ConnectedMobile"));
                Assert.True(phone.Connected());
                Assert.Equal("Velrinix V1", phone.Mobile.PhoneDes.ModelName);
                Assert.NotNull(phone.Mobile.PhoneInfo);
            }
        }

        [Fact]
        public void UnauthorisedPhoneAsksToOpenUsbDebugging()
        {
            using (WizardPhone phone = new WizardPhone("unauthorized"))
            {
                Assert.True(phone.Saw("WaitingAdbDevice", "IdleFindMobileUsbDebugOpenNedd"));
                Assert.False(phone.Mobile.IsPhoneConnected);
            }
        }
    }
}
