/*
 * Defines the XML messages exchanged with a service, in request and response forms. Request
 * classes derive from BaseReq, whose ToString serializes the runtime type and renames the root
 * element to MESSAGE. Responses are parsed by BaseRsp.FromString, which reverses that renaming
 * before deserializing into the requested type. OrderInfo collects order data, taking CLIENT_TYPE
 * from a static value, so initClientType should run before OrderInfo objects are built, and
 * CreateOrderReq copies from it. Some helper classes build app id lists as delimited strings.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;

namespace WebDataType
{
    public class BaseReq
    {
        /// <summary>
        /// Shared by every request type. It holds a single mapping of the empty prefix to the empty
        /// namespace, which makes the serializer leave the default xmlns:xsi and xmlns:xsd
        /// declarations off the root element.
        /// </summary>
        private static XmlSerializerNamespaces xsn = new XmlSerializerNamespaces2();

        /// <summary>
        /// Produces the request body as XML text with a MESSAGE root. If anything throws, the
        /// exception is printed to the console and null is returned, so callers must handle a null
        /// result.
        /// </summary>
        public override String ToString()
        {
            String result = null;
            MemoryStream stream = null;
            try
            {
                stream = new MemoryStream();
                // Uses the runtime type rather than BaseReq, so the public fields of the concrete
                // subclass are the ones serialized.
                XmlSerializer xz = new XmlSerializer(this.GetType());
                XmlWriter writer = XmlWriter.Create(stream);
                xz.Serialize(writer, this, xsn);
                // The default XmlWriter settings write UTF-8 with a three-byte byte order mark,
                // and these bytes are skipped so the string starts at the XML declaration. A
                // stream shorter than three bytes makes GetString throw, which the catch below
                // handles.
                result = System.Text.Encoding.UTF8.GetString(stream.ToArray(), 3, (int)(stream.Length - 3));
                String startNodeName = String.Format("<{0}", this.GetType().Name);
                String endNodeName = String.Format("</{0}>", this.GetType().Name);
                // The start tag is matched without its closing bracket, so "<CreateOrderReq>"
                // becomes "<MESSAGE >" and any attributes stay attached. Replace changes every
                // occurrence, so any nested element whose name begins with the class name is
                // renamed too.
                result = result.Replace(startNodeName, "<MESSAGE ").Replace(endNodeName, "</MESSAGE>");
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
            }
            finally
            {
                // Runs on both success and failure, so the memory stream is always closed.
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Adds the empty prefix mapping in its constructor, so the static field above is ready to
        /// use as soon as it is created.
        /// </summary>
        private class XmlSerializerNamespaces2 : XmlSerializerNamespaces
        {
            public XmlSerializerNamespaces2()
            {
                this.Add(String.Empty, String.Empty);
            }
        }

    }

    public class AttempOrderReq : BaseReq
    {
        /// <summary>
        /// The state value, 51, that the two-argument constructor assigns.
        /// </summary>
        public const int COMPLETE_ORDER_STATE = 51;
        public String WORK_ORDER_ID;
        public int WORK_ORDER_STATE;

        public String OPER_USER_ID;

        /// <summary>
        /// Parameterless constructor for XmlSerializer. WORK_ORDER_STATE keeps its default of 0
        /// here.
        /// </summary>
        public AttempOrderReq()
        {

        }

        /// <summary>
        /// Sets the two ids and always sets the state to COMPLETE_ORDER_STATE.
        /// </summary>
        public AttempOrderReq(String WORK_ORDER_ID, String OPER_USER_ID)
        {
            this.WORK_ORDER_ID = WORK_ORDER_ID;
            this.OPER_USER_ID = OPER_USER_ID;
            this.WORK_ORDER_STATE = COMPLETE_ORDER_STATE;
        }
    }

    /// <summary>
    /// Extends the state request with an offline flag, a local date string and a local-date error
    /// flag.
    /// </summary>
    public class AttempOrderReqWithLocalInfo : AttempOrderReq
    {
        public int IS_OFFLINE_ORDER;
        public String LOCAL_DATE;
        public int IS_LOCAL_DATE_ERROR;

        public AttempOrderReqWithLocalInfo()
        {
            
        }

        /// <summary>
        /// The base constructor runs first, so this object also has state 51 before the three local
        /// fields are assigned.
        /// </summary>
        public AttempOrderReqWithLocalInfo(String WORK_ORDER_ID, String OPER_USER_ID
            , int IS_OFFLINE_ORDER, String LOCAL_DATE, int IS_LOCAL_DATE_ERROR)
            :base(WORK_ORDER_ID, OPER_USER_ID)
        {
            this.IS_OFFLINE_ORDER = IS_OFFLINE_ORDER;
            this.LOCAL_DATE = LOCAL_DATE;
            this.IS_LOCAL_DATE_ERROR = IS_LOCAL_DATE_ERROR;
        }
    }

    public class CreateOrderReq : BaseReq
    {
        public String WORK_ORDER_ID;
        public String CUST_NO;
        public String CUST_NAME;
        public String PAY_NO;
        public String SERVICE_ID;
        public String PAY_METHOD;
        public int PAY_RATE;
        public int IS_MONTH_CYCLE;
        public String REMARK;
        public String OPER_USER_ID;
        public String MODEL_ID;
        public String IMEI;
        public String CURR_SYSTEM_VERSION;
        public String RUN_OPER_SYSTEM;
        public String SUB_OPER_USER_ID;
        public String CLIENT_TYPE;
        public String MOBILE_MAC_ADDR;
        public String MOBILE_INST_ID;
        public String LEV_CHANNEL_ID;
        public String IMSI;
        public String MOBILE_NUM;
        public String CLIENT_IP;
        public String CLIENT_MAC;
        public String PROD_RUN_VERSION;

        public CreateOrderReq()
        {
        }

        /// <summary>
        /// Copies an OrderInfo. The first group of fields goes through the long constructor with
        /// WORK_ORDER_ID passed as null. The last five fields, IMSI through PROD_RUN_VERSION, are
        /// set in the body because the long constructor has no parameters for them. A null
        /// orderInfo throws NullReferenceException.
        /// </summary>
        public CreateOrderReq(OrderInfo orderInfo)
            : this(null, orderInfo.CUST_NO, orderInfo.CUST_NAME, orderInfo.PAY_NO, orderInfo.SERVICE_ID, orderInfo.PAY_METHOD,
            orderInfo.PAY_RATE, orderInfo.IS_MONTH_CYCLE, orderInfo.REMARK, orderInfo.OPER_USER_ID, orderInfo.MODEL_ID, orderInfo.IMEI,
            orderInfo.CURR_SYSTEM_VERSION, orderInfo.RUN_OPER_SYSTEM, orderInfo.SUB_OPER_USER_ID, orderInfo.CLIENT_TYPE,
            orderInfo.MOBILE_MAC_ADDR, orderInfo.MOBILE_INST_ID, orderInfo.LEV_CHANNEL_ID)
        {
            this.IMSI = orderInfo.IMSI;
            this.MOBILE_NUM = orderInfo.MOBILE_NUM;
            this.CLIENT_IP = orderInfo.CLIENT_IP;
            this.CLIENT_MAC = orderInfo.CLIENT_MAC;
            this.PROD_RUN_VERSION = orderInfo.PROD_RUN_VERSION;
        }

        /// <summary>
        /// Assigns nineteen fields. IMSI, MOBILE_NUM, CLIENT_IP, CLIENT_MAC and PROD_RUN_VERSION
        /// stay null unless a caller sets them later.
        /// </summary>
        public CreateOrderReq(String WORK_ORDER_ID, String CUST_NO, String CUST_NAME, String PAY_NO, String SERVICE_ID,
            String PAY_METHOD, int PAY_RATE, int IS_MONTH_CYCLE, String REMARK, String OPER_USER_ID, String MODEL_ID, String IMEI,
            String CURR_SYSTEM_VERSION, String RUN_OPER_SYSTEM, String SUB_OPER_USER_ID, String CLIENT_TYPE,
            String MOBILE_MAC_ADDR, String MOBILE_INST_ID, String LEV_CHANNEL_ID)
        {
            this.WORK_ORDER_ID = WORK_ORDER_ID;
            this.CUST_NO = CUST_NO;
            this.CUST_NAME = CUST_NAME;
            this.PAY_NO = PAY_NO;
            this.SERVICE_ID = SERVICE_ID;
            this.PAY_METHOD = PAY_METHOD;
            this.PAY_RATE = PAY_RATE;
            this.IS_MONTH_CYCLE = IS_MONTH_CYCLE;
            this.REMARK = REMARK;
            this.OPER_USER_ID = OPER_USER_ID;
            this.MODEL_ID = MODEL_ID;
            this.IMEI = IMEI;
            this.CURR_SYSTEM_VERSION = CURR_SYSTEM_VERSION;
            this.RUN_OPER_SYSTEM = RUN_OPER_SYSTEM;
            this.SUB_OPER_USER_ID = SUB_OPER_USER_ID;
            this.CLIENT_TYPE = CLIENT_TYPE;
            this.MOBILE_MAC_ADDR = MOBILE_MAC_ADDR;
            this.MOBILE_INST_ID = MOBILE_INST_ID;
            this.LEV_CHANNEL_ID = LEV_CHANNEL_ID;
        }
    }

    public class CreateOrderReqWithLocalInfo : CreateOrderReq
    {
        public int IS_OFFLINE_ORDER;
        public String LOCAL_DATE;
        public int IS_LOCAL_DATE_ERROR;

        public CreateOrderReqWithLocalInfo()
        {
            
        }

        /// <summary>
        /// WORK_ORDER_ID comes after LEV_CHANNEL_ID here, unlike in the base constructor where it
        /// is first. The base call below puts it back in first position. As with the base
        /// constructor, IMSI and the four fields after it stay null.
        /// </summary>
        public CreateOrderReqWithLocalInfo(
          String CUST_NO,
          String CUST_NAME,
          String PAY_NO,
          String SERVICE_ID,
          String PAY_METHOD,
          int PAY_RATE,
          int IS_MONTH_CYCLE,
          String REMARK,
          String OPER_USER_ID,
          String MODEL_ID,
          String IMEI,
          String CURR_SYSTEM_VERSION,
          String RUN_OPER_SYSTEM,
          String SUB_OPER_USER_ID,
          String CLIENT_TYPE,
          String MOBILE_MAC_ADDR,
          String MOBILE_INST_ID,
          String LEV_CHANNEL_ID,
    
          String WORK_ORDER_ID,
          int IS_OFFLINE_ORDER,
          String LOCAL_DATE,
          int IS_LOCAL_DATE_ERROR)
        : base(WORK_ORDER_ID,
         CUST_NO,
         CUST_NAME,
        PAY_NO,
        SERVICE_ID,
        PAY_METHOD,
        PAY_RATE,
        IS_MONTH_CYCLE,
        REMARK,
        OPER_USER_ID,
        MODEL_ID,
        IMEI,
        CURR_SYSTEM_VERSION,
        RUN_OPER_SYSTEM,
        SUB_OPER_USER_ID,
        CLIENT_TYPE,
        MOBILE_MAC_ADDR,
        MOBILE_INST_ID,
        LEV_CHANNEL_ID
        )
        {

            this.IS_OFFLINE_ORDER = IS_OFFLINE_ORDER;
            this.LOCAL_DATE = LOCAL_DATE;
            this.IS_LOCAL_DATE_ERROR = IS_LOCAL_DATE_ERROR;

        }
    }

    /// <summary>
    /// Not derived from BaseReq, so it has no XML ToString of its own. It is serialized as a nested
    /// element inside FullOrder.
    /// </summary>
    public class OrderAppInstallInfo
    {
        public String APP_RPS;
        public String SUCCEE_APPS;
        public String FAIL_APPS;
        public String REPEAT_APPS;

        private String succeeAppsMd5;
        private String failAppsMd5;
        private String repeatAppsMd5;

        /// <summary>
        /// The three MD5 values are properties with public get and set backed by private fields.
        /// XmlSerializer writes them as elements just like the public fields.
        /// </summary>
        public String SUCCEE_APPS_MD5
        {
            get
            {
                return this.succeeAppsMd5;
            }
            set
            {
                this.succeeAppsMd5 = value;
            }
        }

        public String FAIL_APPS_MD5
        {
            get
            {
                return this.failAppsMd5;
            }
            set
            {
                this.failAppsMd5 = value;
            }
        }

        public String REPEAT_APPS_MD5
        {
            get
            {
                return this.repeatAppsMd5;
            }
            set
            {
                this.repeatAppsMd5 = value;
            }
        }

        /// <summary>
        /// Builds a ";"-separated list. Adding "a" and then "b" gives "a;b". A null id on the first
        /// call throws from ToCharArray, while on later calls it adds an empty entry.
        /// </summary>
        public void addSucceeAppId(String id)
        {
            if (SUCCEE_APPS == null)
            {
                SUCCEE_APPS = new String(id.ToCharArray());
            }
            else
            {
                SUCCEE_APPS = SUCCEE_APPS + ";" + id;
            }
        }

        public void addFailAppId(String id)
        {
            if (FAIL_APPS == null)
            {
                FAIL_APPS = new String(id.ToCharArray());
            }
            else
            {
                FAIL_APPS = FAIL_APPS + ";" + id;
            }
        }

        /// <summary>
        /// Uses a different format from the other two lists: a leading "=" and a ";" after every
        /// id. Adding "x" and then "y" gives "=x;y;".
        /// </summary>
        public void addRepeatedAppId(String id)
        {
            if (REPEAT_APPS == null)
            {

                REPEAT_APPS = "=" + id + ";";
            }
            else
            {

                REPEAT_APPS = REPEAT_APPS + id + ";";
            }
        }

    }

    /// <summary>
    /// A flat record that combines the order fields, the offline/local-date fields, connection and
    /// download/install timing strings, five generic F fields and the nested app install info.
    /// </summary>
    public class FullOrder : BaseReq
    {
        public String WORK_ORDER_ID;
        public String CUST_NO;
        public String CUST_NAME;
        public String PAY_NO;
        public String SERVICE_ID;
        public String PAY_METHOD;
        public int PAY_RATE;
        public int IS_MONTH_CYCLE;
        public String REMARK;
        public String OPER_USER_ID;
        public String MODEL_ID;
        public String IMEI;
        public String CURR_SYSTEM_VERSION;
        public String RUN_OPER_SYSTEM;

        public int IS_OFFLINE_ORDER;
        public String LOCAL_DATE;
        public int IS_LOCAL_DATE_ERROR;

        public String SUB_OPER_USER_ID;
        public String CLIENT_TYPE;
        public String MOBILE_MAC_ADDR;
        public String MOBILE_INST_ID;
        public String LEV_CHANNEL_ID;
        public String IMSI;
        public String MOBILE_NUM;
        public String CLIENT_IP;
        public String CLIENT_MAC;
        public String PROD_RUN_VERSION;
        public String MOBILE_CONN_TIME;
        public String REAL_DL_APP_SIZE;
        public String REAL_DL_APP_TIME;
        public String INST_APP_SUCC_SIZE;
        public String INST_APP_SUCC_TIME;

        public String F01;
        public String F02;
        public String F03;
        public String F04;
        public String F05;

        public String MOBILE_CID;

        public String SILENT_ORDER;

        public OrderAppInstallInfo APP_INSTALL_INFO;

        /// <summary>
        /// Creates APP_INSTALL_INFO up front so callers can use its add methods straight away. It
        /// is then always serialized as a nested element.
        /// </summary>
        public FullOrder()
        {
            APP_INSTALL_INFO = new OrderAppInstallInfo();
        }
    }

    public class MMOrderReq : BaseReq
    {
        public String VERIFY_CODE;

        /// <summary>
        /// The only way to get an instance from outside the class. VERIFY_CODE is a new GUID in its
        /// default hyphenated 36-character form, so each call gives a different value.
        /// </summary>
        public static MMOrderReq GetInstance()
        {
            MMOrderReq req = new MMOrderReq();
            req.VERIFY_CODE = Guid.NewGuid().ToString();
            return req;
        }

        private MMOrderReq()
        {

        }
    }

    public class MMOrderResultReq : BaseReq
    {
        public String VERIFY_CODE;

        /// <summary>
        /// Each list entry is written as a DATA element inside a DATA_LIST wrapper, instead of
        /// taking the item type's name.
        /// </summary>
        [XmlArrayItem("DATA")]
        public List<MMOrderResutlData> DATA_LIST;
    }

    public class MMOrderResutlData
    {
        public String ID;
        public String RESULT_CODE;
        public String RESULT_DATE;
        public String ERR_INFO;
    }

    public class BaseRsp
    {
        /// <summary>
        /// Parses text made by the same MESSAGE convention. Every "&lt;MESSAGE " and
        /// "&lt;/MESSAGE&gt;" is replaced with the type's name, so "&lt;MESSAGE
        /// &gt;&lt;ERROR_ID&gt;0&lt;/ERROR_ID&gt;&lt;/MESSAGE&gt;" parsed as CreateOrderRsp becomes
        /// "&lt;CreateOrderRsp &gt;&lt;ERROR_ID&gt;0&lt;/ERROR_ID&gt;&lt;/CreateOrderRsp&gt;". A
        /// null rsp, malformed XML, or a type that does not derive from BaseRsp causes an
        /// exception, which is printed, and null is returned.
        /// </summary>
        public static BaseRsp FromString(Type type, String rsp)
        {
            try
            {
                String startNodeName = String.Format("<{0}", type.Name);
                String endNodeName = String.Format("</{0}>", type.Name);
                rsp = rsp
                    .Replace("<MESSAGE ", startNodeName).Replace("</MESSAGE>", endNodeName);
                XmlSerializer xz = new XmlSerializer(type);
                // GetBytes writes no byte order mark, so the serializer reads the text as plain
                // UTF-8 bytes.
                BaseRsp t = (BaseRsp)xz.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(rsp)));
                return t;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }

        }

        public String ERROR_ID;
        public String ERROR_MESS;

        /// <summary>
        /// Unlike BaseReq.ToString, this passes no namespace set and does not rename the root. The
        /// output keeps the type name as its root and includes the default namespace declarations.
        /// </summary>
        public override String ToString()
        {
            String result = null;
            MemoryStream stream = null;
            try
            {
                stream = new MemoryStream();
                XmlSerializer xz = new XmlSerializer(this.GetType());
                XmlWriter writer = XmlWriter.Create(stream);
                xz.Serialize(writer, this);
                // Skips the same three-byte byte order mark as the request serializer.
                result = System.Text.Encoding.UTF8.GetString(stream.ToArray(), 3, (int)(stream.Length - 3));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return result;
        }
    }

    public class MMOrderRsp : BaseRsp
    {
        /// <summary>
        /// List entries are read from and written as DATA elements inside DATA_LIST.
        /// </summary>
        [XmlArrayItem("DATA")]
        public List<MMOrderData> DATA_LIST;
    }

    public class MMOrderData
    {
        public String ID;
        public String USER_ID;
        public String ACTIVATE_STATUS;
        public String CLIENT_OS_BITS;
        public String CLIENT_OS_NAME;
        public String CLIENT_OS_VERSION;
        public String TIMESTAMP;
        public String CREATE_USER_ID;
        public String FLAG;
        public String IMEI;
        public String IMSI;
        public String INSTALL_STATE;
        public String MAC;
        public String MM_VERSION;
        public String MOBILE_BRAND;
        public String MOBILE_TYPE;
        public String PACKAGE_ID;
        public String PACKAGE_VERSION;
        public String PHONE;
        public String REINSTALL;
        public String RESOURCE_ID;
        public String RESOURCE_NAME;
        public String RESOURCE_PACKAGE_NAME;
        public String RESOURCE_VERSION;
    }

    /// <summary>
    /// Carries a verification code and a list of per-click records, each written as a DATA element.
    /// </summary>
    public class PutFlowClickDataReq : BaseReq
    {
        public String VERIFY_CODE;

        [XmlArrayItem("DATA")]
        public List<PutFlowClickDataReqData> DATA_LIST;
    }

    public class PutFlowClickDataReqData
    {
        public String OPER_USER_ID;
        public String PHONE_NUM;
        public String IMEI;
        public String PACKAGE_COMMAND;
        public String PACKAGE_COMMAND_NAME;
        public String CLIENT_DEAL_DATE;
        public String CLIENT_VERSION;
    }

    /// <summary>
    /// Has the same shape as the click request. Its item type names the version field
    /// CLINET_VERSION, and because element names come from field names, that is the exact element
    /// name sent.
    /// </summary>
    public class PutFlowGiveDataReq : BaseReq
    {
        public String VERIFY_CODE;

        [XmlArrayItem("DATA")]
        public List<PutFlowGiveDataReqData> DATA_LIST;
    }

    public class PutFlowGiveDataReqData
    {
        public String OPER_USER_ID;
        public String PHONE_NUM;
        public String IMEI;
        public String PACKAGE_COMMAND;
        public String PACKAGE_COMMAND_NAME;
        public String CLIENT_DEAL_DATE;
        public String CLINET_VERSION;
    }


    /// <summary>
    /// Same accumulation pattern as OrderAppInstallInfo, but the success and fail lists are joined
    /// with ",". The repeated list still uses the "=" prefix and a ";" after each id.
    /// </summary>
    public class StatisticsAppInstallReq : BaseReq
    {
        public String WORK_ORDER_ID;
        public String SUCCEE_APPS;
        public String FAIL_APPS;
        public String REPEAT_APPS;

        /// <summary>
        /// Adding "a" and then "b" gives "a,b". A null id on the first call throws from
        /// ToCharArray.
        /// </summary>
        public void addSucceeAppId(String id)
        {
            if (SUCCEE_APPS == null)
            {
                SUCCEE_APPS = new String(id.ToCharArray());
            }
            else
            {
                SUCCEE_APPS = SUCCEE_APPS + "," + id;
            }
        }

        public void addFailAppId(String id)
        {
            if (FAIL_APPS == null)
            {
                FAIL_APPS = new String(id.ToCharArray());
            }
            else
            {
                FAIL_APPS = FAIL_APPS + "," + id;
            }
        }

        public void addRepeatedAppId(String id)
        {
            if (REPEAT_APPS == null)
            {

                REPEAT_APPS = "=" + id + ";";
            }
            else
            {

                REPEAT_APPS = REPEAT_APPS + id + ";";
            }
        }
    }

    public class AppTransferReq : BaseReq
    {
        public String MODEL_ID;
        public String ORG_MODEL_ID;

        /// <summary>
        /// Query entries are written as APP_INFO elements inside APP_QRY_LIST.
        /// </summary>
        [XmlArrayItem("APP_INFO")]
        public List<SrcAppInfo> APP_QRY_LIST;
    }

    public class SrcAppInfo
    {
        public String SEQ_ID;
        public String APP_NAME;
        public String APP_IDMARK;
    }

    public class AppTransferRsp : BaseRsp
    {
        /// <summary>
        /// Reads APP_INFO elements into DstAppInfo, which has different fields from the request's
        /// SrcAppInfo even though the element name is the same.
        /// </summary>
        [XmlArrayItem("APP_INFO")]
        public List<DstAppInfo> APP_INFO_LIST;
    }

    public class DstAppInfo
    {
        public String SEQ_ID;
        public int QRY_RET;
        public String APP_VER;
        public String APP_SIZE;
        public String APP_UP_DATE;
        public String APP_TEMPLATE_ID;

        public String APP_NAME;
        public String APP_ICON_URL;
    }

    /// <summary>
    /// Sends its order details nested under an ORDER_START element, not as top-level fields.
    /// </summary>
    public class CommitWorkOrderReq : BaseReq
    {
        public OrderStart ORDER_START;
    }

    public class OrderStart
    {
        public String ORDERID;
        public String CUST_NO;
        public String CUST_NAME;
        public String PAY_NO;
        public String SERVICE_ID;
        public int WARRANTY_STATUS;
        public int PAY_TYPE;
        public String REMARKS;
        public String SALES_NO;
        public String MOBILE_BRAND;
        public String MOBILE_NODE;
        public String IMEI;
        public String MOBILE_OS;

        /// <summary>
        /// XmlSerializer leaves null string fields out. Starting ORDERID as empty means an empty
        /// ORDERID element is always written unless a caller sets it to null.
        /// </summary>
        public OrderStart()
        {
            ORDERID = "";
        }
    }

    public class CommitWorkOrderRsp : BaseRsp
    {
        public ServiceHandingForm SERVICE_HANDING_FORM;
    }

    public class ServiceHandingForm
    {
        public String FORM_CODE;
        public String TIME;
        public String SALES_NAME;
    }

    public class CreateClubMemberReq : BaseReq
    {
        public String WORK_ORDER_ID;
        public String MOBILE_NUM;
        public String CUST_NAME;

        public CreateClubMemberReq()
        {

        }

        /// <summary>
        /// Sets all three fields. The parameterless constructor above leaves them null for
        /// XmlSerializer.
        /// </summary>
        public CreateClubMemberReq(String workOrderId, String mobileNum, String custName)
        {
            WORK_ORDER_ID = workOrderId;
            MOBILE_NUM = mobileNum;
            CUST_NAME = custName;
        }
    }

    /// <summary>
    /// A plain data holder, not a request. CreateOrderReq's copying constructor reads all of its
    /// public fields.
    /// </summary>
    public class OrderInfo
    {
        /// <summary>
        /// These service ids are ints but SERVICE_ID is a string, so callers have to convert, for
        /// example 3 becomes "3".
        /// </summary>
        public const int DATA_SERVICE_ID = 1;
        public const int FLASH_SERVICE_ID = 2;
        public const int APP_SERVICE_ID = 3;

        /// <summary>
        /// Candidate values for the PAY_METHOD field.
        /// </summary>
        public const String TM_PAY_METHOD = "TM";
        public const String TP_PAY_METHOD = "TP";
        public const String MM_PAY_METHOD = "MM";

        public const int PAY_RATE_FREE = 0;

        public String CUST_NO;
        public String CUST_NAME;
        public String PAY_NO;
        public String SERVICE_ID;
        public String PAY_METHOD;
        public int PAY_RATE;
        public int IS_MONTH_CYCLE;
        public String REMARK;
        public String OPER_USER_ID;
        public String MODEL_ID;
        public String IMEI;
        public String CURR_SYSTEM_VERSION;
        public String RUN_OPER_SYSTEM;
        public String SUB_OPER_USER_ID;
        public String CLIENT_TYPE;
        public String MOBILE_MAC_ADDR;
        public String MOBILE_INST_ID;
        public String LEV_CHANNEL_ID;
        public String IMSI;
        public String MOBILE_NUM;
        public String CLIENT_IP;
        public String CLIENT_MAC;
        public String PROD_RUN_VERSION;

        /// <summary>
        /// A single static value shared by every OrderInfo in the process. It is set only through
        /// initClientType.
        /// </summary>
        private static String client_type;

        public static void initClientType(String type)
        {
            client_type = type;
        }

        public static String getClientType()
        {
            return client_type;
        }

        /// <summary>
        /// Reads the shared client type when the object is constructed. Objects made before
        /// initClientType is called get null, and a later call does not change objects that already
        /// exist.
        /// </summary>
        public OrderInfo()
        {
            CLIENT_TYPE = client_type;
        }
    }

    public class CreateOrderRsp : BaseRsp
    {
        /// <summary>
        /// Read from the response body by FromString. Both values stay null if the elements are
        /// missing.
        /// </summary>
        public String WORK_ORDER_ID;
        public String WORK_ORDER_CODE;
    }
}
