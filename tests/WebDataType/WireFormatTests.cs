using WebDataType;
using Xunit;

namespace Tests.WebDataType
{
    public class WireFormatTests
    {
        [Fact]
        public void RequestBecomesMessageXml()
        {
            GetMobileModelReq req = new GetMobileModelReq();
            req.USB_ID = "VID_18D1&PID_4EE2";
            req.MOBILE_NAME = "MBA";

            string xml = req.ToString();

            Assert.Contains("<MESSAGE >", xml);
            Assert.Contains("<USB_ID>VID_18D1&amp;PID_4EE2</USB_ID><MOBILE_NAME>MBA</MOBILE_NAME>", xml);
            Assert.EndsWith("</MESSAGE>", xml);
            Assert.DoesNotContain("xmlns", xml);
        }

        [Fact]
        public void WorkOrderIdRequestSerializes()
        {
            Assert.Contains("<VERIFY_CODE>SAMP</VERIFY_CODE>", new GetWorkOrderIdReq("SAMP").ToString());
        }

        [Fact]
        public void ReplyXmlBecomesObject()
        {
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><MESSAGE ><ERROR_ID>0</ERROR_ID><ERROR_MESS>ok</ERROR_MESS>"
                + "<MOBILE_PHONE_LIST><MOBILE_PHONE><DRIVER_INFO><DRIVER_ID>d1</DRIVER_ID></DRIVER_INFO>"
                + "<MODEL_NAME>MBA</MODEL_NAME><MODEL_ID>42</MODEL_ID></MOBILE_PHONE></MOBILE_PHONE_LIST></MESSAGE>";

            GetMobileModelRsp rsp = (GetMobileModelRsp)BaseRsp.FromString(typeof(GetMobileModelRsp), xml);

            Assert.Equal("0", rsp.ERROR_ID);
            MobilePhone phone = Assert.Single(rsp.MOBILE_PHONE_LIST);
            Assert.Equal("MBA", phone.MODEL_NAME);
            Assert.Equal("42", phone.MODEL_ID);
            Assert.Equal("d1", phone.DRIVER_INFO.DRIVER_ID);
        }

        [Fact]
        public void ReplyWithBareRootIsRefused()
        {
            Assert.Null(BaseRsp.FromString(typeof(GetMobileModelRsp), "<MESSAGE><ERROR_ID>0</ERROR_ID></MESSAGE>"));
        }
    }
}
