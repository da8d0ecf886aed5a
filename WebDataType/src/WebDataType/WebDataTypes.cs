namespace WebDataType
{
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;

    public class GetMobileDatasetRsp : BaseRsp
    {
        private MobileDataset mobileDataset;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetMobileDatasetRsp()
        {
        }

        public MobileDataset MOBILE_DATASET
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mobileDataset;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.mobileDataset = value;
            }
        }
    }

    public class MobileDataset
    {
        private string md5;
        private string path;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MobileDataset()
        {
        }

        public string MD5
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.md5;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.md5 = value;
            }
        }

        public string PATH
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.path;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.path = value;
            }
        }
    }

    public class GetMobileModelReq : BaseReq
    {
        public string USB_ID;
        public string MOBILE_NAME;
        public string RUN_SYSTEM;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetMobileModelReq()
        {
        }
    }

    public class GetMobileModelRsp : BaseRsp
    {
        [XmlArrayItem("MOBILE_PHONE")]
        public MobilePhone[] MOBILE_PHONE_LIST;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetMobileModelRsp()
        {
        }
    }

    public class MobilePhone
    {
        public DriverInfo DRIVER_INFO;
        private string modelName;
        private string usbId;
        private string vendorName;
        private string hid;
        private string modelId;
        private string operSystem;
        private string vid;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MobilePhone()
        {
        }

        public string MODEL_NAME
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.modelName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.modelName = value;
            }
        }

        public string USB_ID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.usbId;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.usbId = value;
            }
        }

        public string VENDOR_NAME
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.vendorName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.vendorName = value;
            }
        }

        public string HID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.hid;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.hid = value;
            }
        }

        public string MODEL_ID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.modelId;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.modelId = value;
            }
        }

        public string OPER_SYSTEM
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.operSystem;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.operSystem = value;
            }
        }

        public string VID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.vid;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.vid = value;
            }
        }
    }

    public class DriverInfo
    {
        public string DRIVER_ID;
        public string DRIVER_NAME;
        public string DRIVER_EXE_NAME;
        public string DRIVER_RELATIVE_PATH;
        public string DRIVER_DL_ADDR;
        public string DRIVER_MD5_VALUE;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DriverInfo()
        {
        }
    }

    public class GetOperRateReq : BaseReq
    {
        public GetCost GET_COST;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetOperRateReq()
        {
        }
    }

    public class GetCost
    {
        public string SERVICE_ID;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetCost()
        {
        }
    }

    public class GetOperRateRsp : BaseRsp
    {
        public ServiceCost SERVICE_COST;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetOperRateRsp()
        {
        }
    }

    public class ServiceCost
    {
        public double COST;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServiceCost()
        {
        }
    }

    public class GetUpdatePackageReq : BaseReq
    {
        public string MODEL_ID;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetUpdatePackageReq()
        {
        }
    }

    public class GetUpdatePackageRsp : BaseRsp
    {
        [XmlArrayItem("UPGRADE_PACKAGE_INFO")]
        public UpgradePackageInfo[] UPGRADE_PACKAGE_LIST;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetUpdatePackageRsp()
        {
        }
    }

    public class UpgradePackageInfo
    {
        public string PG_ID;
        public string PG_EXE_NAME;
        public string PG_RELATIVE_PATH;
        public string PG_NAME;
        public string PG_DL_ADDR;
        public string PG_FILE_MD5_VALUE;
        public string PG_DESC;
        public string SUITABLE_VERSION;
        public PcToolInfo PC_TOOL_INFO;
        public string PG_SIZE;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UpgradePackageInfo()
        {
            this.PG_SIZE = "0";
        }
    }

    public class PcToolInfo
    {
        public string TOOL_ID;
        public string TOOL_RELATIVE_PATH;
        public string TOOL_NAME;
        public string TOOL_DL_ADDR;
        public string TOOL_FILE_MD5_VALUE;
        public string TOOL_PROCESS_NAME;
        public string TOOL_EXE_NAME;
        public int TOOL_IS_GREEN;
        public string TOOL_OS_PATH;
        public string TOOL_SETUP_PATH_EXE;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PcToolInfo()
        {
        }
    }

    public class GetWorkOrderIdReq : BaseReq
    {
        public string VERIFY_CODE;

        public GetWorkOrderIdReq()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetWorkOrderIdReq(string flag)
        {
            this.VERIFY_CODE = flag;
        }
    }

    public class GetWorkOrderIdRsp : BaseRsp
    {
        public string WORK_ORDER_ID;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetWorkOrderIdRsp()
        {
        }
    }

    public class PostWorkOrderReq : CommitWorkOrderReq
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PostWorkOrderReq()
        {
        }
    }

    public class PostWorkOrderRsp : CommitWorkOrderRsp
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PostWorkOrderRsp()
        {
        }
    }

    namespace Properties
    {
        [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
        internal sealed class Settings : ApplicationSettingsBase
        {
            private static Settings defaultInstance;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Settings()
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static Settings()
            {
                defaultInstance = (Settings)Synchronized(new Settings());
            }

            public static Settings Default
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return defaultInstance;
                }
            }
        }
    }
}
