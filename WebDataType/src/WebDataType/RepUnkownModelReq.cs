/*
 * Request that describes a device by vendor, model name, operating system, HID and remark; the
 * constructor sets each of these to an empty string, so none starts as null.
 */
namespace WebDataType
{
    using System.Runtime.CompilerServices;

    public class RepUnkownModelReq : BaseReq
    {
        public string VENDOR_NAME;
        public string MODEL_NAME;
        public string OPSYSTEM;
        public string HID;
        public string REMARK;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RepUnkownModelReq()
        {
            this.VENDOR_NAME = "";
            this.MODEL_NAME = "";
            this.OPSYSTEM = "";
            this.HID = "";
            this.REMARK = "";
        }
    }
}
