// Stand-in for the product's SOAP service SampOutWebService.asmx: phone models and their dataset,
// app upgrades, upgrade packages, work orders, statistics, MM orders and reports, answered from
// the data files in <data> (models.csv, apps.csv, packages.csv, mm_orders.csv) and stored by
// appending to files there (workorders.txt, statistics.txt, mm_results.txt, ...). Requests come
// encrypted as the client makes them (encStringPlusBase64[AndHeader] of a <MESSAGE > document);
// replies are the WebDataType reply types with a <MESSAGE > root, encrypted the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using WebDataType;

namespace WebServer
{
    public partial class Server
    {
        private readonly EnciphermentUtils.EnciphermentUtils mCrypto = new EnciphermentUtils.EnciphermentUtils();

        partial void RegisterSoap()
        {
            mRoutes["/SampOutWebService.asmx"] = HandleSoap;
        }

        private void HandleSoap(HttpListenerContext context)
        {
            string operation;
            string argument;
            ReadSoapCall(context, out operation, out argument);
            string request = string.IsNullOrEmpty(argument) ? string.Empty : mCrypto.decStringPlusBase64(argument);
            BaseRsp reply;
            if (request == null)
            {
                reply = Error(TerminalState.ERROR_ID_EXCEPTION, "request cannot be decrypted");
            }
            else
            {
                switch (operation)
                {
                    case "getMobileModel": reply = GetMobileModel(ReadRequest<GetMobileModelReq>(request)); break;
                    case "getMobileSynData": reply = GetMobileSynData(); break;
                    case "appTransfer": reply = AppTransfer(ReadRequest<AppTransferReq>(request)); break;
                    case "getPackageList": reply = GetPackageList(ReadRequest<GetUpdatePackageReq>(request)); break;
                    case "getWorkOrderId": reply = GetWorkOrderId(ReadRequest<GetWorkOrderIdReq>(request)); break;
                    case "createWorkOrder": reply = CreateWorkOrder(ReadRequest<CreateOrderReqWithLocalInfo>(request), request); break;
                    case "attemperWorkOrder": reply = AttemperWorkOrder(ReadRequest<AttempOrderReqWithLocalInfo>(request), request); break;
                    case "createClubMember": reply = CreateClubMember(ReadRequest<CreateClubMemberReq>(request), request); break;
                    case "submitWorkOrder": reply = SubmitWorkOrder(ReadRequest<FullOrder>(request), request); break;
                    case "updateAppDownloadTime": reply = Statistics(operation, ReadRequest<UpdateAppDlTimeReq>(request)?.WORK_ORDER_ID, request); break;
                    case "dealAppSetupResult": reply = Statistics(operation, ReadRequest<StatisticsAppInstallReq>(request)?.WORK_ORDER_ID, request); break;
                    case "repUnkownModel": reply = RepUnkownModel(ReadRequest<RepUnkownModelReq>(request)); break;
                    case "putFlowGiveData": reply = PutFlowGiveData(ReadRequest<PutFlowGiveDataReq>(request)); break;
                    case "putFlowGiveClickData": reply = PutFlowGiveClickData(ReadRequest<PutFlowClickDataReq>(request)); break;
                    case "getMmzsData": reply = GetMmzsData(); break;
                    case "putMmzsResult": reply = PutMmzsResult(ReadRequest<MMOrderResultReq>(request)); break;
                    default:
                        Reply(context, 500, "text/plain", "unknown operation " + operation);
                        return;
                }
            }
            WriteSoapResult(context, operation, mCrypto.encStringPlusBase64(ToMessage(reply)));
        }

        /// <summary>
        /// The model of models.csv with the USB id, or else with the model name (both ignoring case).
        /// </summary>
        private BaseRsp GetMobileModel(GetMobileModelReq req)
        {
            if (req == null)
            {
                return Error(TerminalState.ERROR_ID_EXCEPTION, "bad request");
            }
            Dictionary<string, string> model = ReadCsv("models.csv").FirstOrDefault(m => !string.IsNullOrEmpty(req.USB_ID)
                ? Same(m["USB_ID"], req.USB_ID) : Same(m["MODEL_NAME"], req.MOBILE_NAME));
            if (model == null)
            {
                return Error(TerminalState.ERROR_ID_NOTSUPPORT_MOBILE, "model not supported");
            }
            GetMobileModelRsp rsp = Succeed(new GetMobileModelRsp());
            string driverFile = DataFile(Path.Combine("files", model["DRIVER_FILE"]));
            rsp.MOBILE_PHONE_LIST = new MobilePhone[]
            {
                new MobilePhone
                {
                    MODEL_ID = model["MODEL_ID"], MODEL_NAME = model["MODEL_NAME"], USB_ID = model["USB_ID"], HID = model["HID"],
                    VID = model["VID"], VENDOR_NAME = model["VENDOR_NAME"], OPER_SYSTEM = model["OPER_SYSTEM"],
                    DRIVER_INFO = new DriverInfo
                    {
                        DRIVER_ID = model["DRIVER_ID"], DRIVER_NAME = model["DRIVER_NAME"], DRIVER_EXE_NAME = model["DRIVER_EXE_NAME"],
                        DRIVER_RELATIVE_PATH = model["DRIVER_RELATIVE_PATH"], DRIVER_DL_ADDR = BaseUrl + "files/" + model["DRIVER_FILE"],
                        DRIVER_MD5_VALUE = File.Exists(driverFile) ? Md5Of(driverFile) : string.Empty
                    }
                }
            };
            return rsp;
        }

        /// <summary>
        /// The model dataset made from models.csv (remade when models.csv is newer): each line
        /// MODEL_ID,MODEL_NAME,USB_ID,HID,VID,VENDOR_NAME encrypted, as ASCII, followed by "abcd1234".
        /// </summary>
        private BaseRsp GetMobileSynData()
        {
            string models = DataFile("models.csv");
            string dataset = DataFile(Path.Combine("files", "mobile_dataset.dat"));
            if (!File.Exists(dataset) || File.GetLastWriteTimeUtc(models) > File.GetLastWriteTimeUtc(dataset))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dataset));
                using (FileStream stream = File.Create(dataset))
                {
                    foreach (Dictionary<string, string> m in ReadCsv("models.csv"))
                    {
                        string line = string.Join(",", m["MODEL_ID"], m["MODEL_NAME"], m["USB_ID"], m["HID"], m["VID"], m["VENDOR_NAME"]);
                        byte[] payload = Encoding.ASCII.GetBytes(mCrypto.encStringPlusBase64(line) + "abcd1234");
                        stream.Write(payload, 0, payload.Length);
                    }
                }
            }
            GetMobileDatasetRsp rsp = Succeed(new GetMobileDatasetRsp());
            rsp.MOBILE_DATASET = new MobileDataset { MD5 = Md5Of(dataset), PATH = BaseUrl + "files/mobile_dataset.dat" };
            return rsp;
        }

        /// <summary>
        /// For each app asked about, its latest version in apps.csv when the catalogue has it for
        /// the model (QRY_RET 1), otherwise QRY_RET 0.
        /// </summary>
        private BaseRsp AppTransfer(AppTransferReq req)
        {
            if (req == null)
            {
                return Error(TerminalState.ERROR_ID_EXCEPTION, "bad request");
            }
            List<Dictionary<string, string>> apps = ReadCsv("apps.csv");
            AppTransferRsp rsp = Succeed(new AppTransferRsp());
            rsp.APP_INFO_LIST = new List<DstAppInfo>();
            foreach (SrcAppInfo src in req.APP_QRY_LIST ?? new List<SrcAppInfo>())
            {
                Dictionary<string, string> app = apps.FirstOrDefault(a => a["APP_IDMARK"] == src.APP_IDMARK
                    && (a["MODEL_IDS"] == "*" || a["MODEL_IDS"].Split(';').Contains(req.MODEL_ID)));
                rsp.APP_INFO_LIST.Add(app == null
                    ? new DstAppInfo { SEQ_ID = src.SEQ_ID, QRY_RET = 0, APP_NAME = src.APP_NAME }
                    : new DstAppInfo
                    {
                        SEQ_ID = src.SEQ_ID, QRY_RET = 1, APP_NAME = app["APP_NAME"], APP_VER = app["APP_VER"], APP_SIZE = app["APP_SIZE"],
                        APP_UP_DATE = app["APP_UP_DATE"], APP_TEMPLATE_ID = app["APP_TEMPLATE_ID"]
                    });
            }
            return rsp;
        }

        /// <summary>
        /// The upgrade packages of packages.csv for a model of models.csv.
        /// </summary>
        private BaseRsp GetPackageList(GetUpdatePackageReq req)
        {
            if (req == null)
            {
                return Error(TerminalState.ERROR_ID_EXCEPTION, "bad request");
            }
            if (!ReadCsv("models.csv").Any(m => m["MODEL_ID"] == req.MODEL_ID))
            {
                return Error(TerminalState.ERROR_ID_NOTSUPPORT_MOBILE, "model not supported");
            }
            GetUpdatePackageRsp rsp = Succeed(new GetUpdatePackageRsp());
            rsp.UPGRADE_PACKAGE_LIST = ReadCsv("packages.csv").Where(p => p["MODEL_ID"] == req.MODEL_ID).Select(p =>
            {
                string file = DataFile(Path.Combine("files", p["PG_FILE"]));
                bool exists = File.Exists(file);
                return new UpgradePackageInfo
                {
                    PG_ID = p["PG_ID"], PG_NAME = p["PG_NAME"], PG_EXE_NAME = p["PG_EXE_NAME"], PG_RELATIVE_PATH = p["PG_RELATIVE_PATH"],
                    PG_DL_ADDR = BaseUrl + "files/" + p["PG_FILE"], PG_FILE_MD5_VALUE = exists ? Md5Of(file) : string.Empty,
                    PG_SIZE = exists ? new FileInfo(file).Length.ToString() : "0", PG_DESC = p["PG_DESC"], SUITABLE_VERSION = p["SUITABLE_VERSION"]
                };
            }).ToArray();
            return rsp;
        }

        /// <summary>
        /// A new work-order id: the open type, the date and a running number kept in workorder_ids.txt.
        /// </summary>
        private BaseRsp GetWorkOrderId(GetWorkOrderIdReq req)
        {
            if (req == null || string.IsNullOrEmpty(req.VERIFY_CODE))
            {
                return Error(TerminalState.ERROR_ID_EXCEPTION, "no open type");
            }
            GetWorkOrderIdRsp rsp = Succeed(new GetWorkOrderIdRsp());
            rsp.WORK_ORDER_ID = req.VERIFY_CODE + DateTime.Now.ToString("yyyyMMdd") + (ReadLines("workorder_ids.txt").Count + 1).ToString("D6");
            File.AppendAllText(DataFile("workorder_ids.txt"), rsp.WORK_ORDER_ID + "\n");
            return rsp;
        }

        /// <summary>
        /// Creates an order under an issued id, once; records it in workorders.txt.
        /// </summary>
        private BaseRsp CreateWorkOrder(CreateOrderReqWithLocalInfo req, string xml)
        {
            if (req == null || !ReadLines("workorder_ids.txt").Contains(req.WORK_ORDER_ID))
            {
                return Error(TerminalState.ERROR_ID_EXCEPTION, "unknown work order id");
            }
            CreateOrderRsp rsp = new CreateOrderRsp();
            rsp.WORK_ORDER_ID = req.WORK_ORDER_ID;
            if (HasWorkOrderEvent(req.WORK_ORDER_ID, "CREATED"))
            {
                rsp.ERROR_ID = TerminalState.ERROR_ID_WORKORDER_EXIST;
                rsp.ERROR_MESS = "work order exists";
                return rsp;
            }
            rsp.WORK_ORDER_CODE = "C" + (ReadLines("workorders.txt").Count(l => l.Split('\t')[1] == "CREATED") + 1).ToString("D6");
            AddWorkOrderEvent(req.WORK_ORDER_ID, "CREATED", xml);
            return Succeed(rsp);
        }

        /// <summary>
        /// Sets the state of a created order (51: complete).
        /// </summary>
        private BaseRsp AttemperWorkOrder(AttempOrderReqWithLocalInfo req, string xml)
        {
            if (req == null || !HasWorkOrderEvent(req.WORK_ORDER_ID, "CREATED"))
            {
                return Error(TerminalState.ERROR_ID_EXCEPTION, "unknown work order");
            }
            AddWorkOrderEvent(req.WORK_ORDER_ID, "STATE_" + req.WORK_ORDER_STATE, xml);
            return Succeed(new BaseRsp());
        }

        private BaseRsp CreateClubMember(CreateClubMemberReq req, string xml)
        {
            if (req == null || string.IsNullOrEmpty(req.MOBILE_NUM) || !HasWorkOrderEvent(req.WORK_ORDER_ID, "CREATED"))
            {
                return Error(TerminalState.ERROR_ID_EXCEPTION, "no mobile number or unknown work order");
            }
            AddWorkOrderEvent(req.WORK_ORDER_ID, "CLUB_MEMBER", xml);
            return Succeed(new BaseRsp());
        }

        /// <summary>
        /// Records a whole order, once per id.
        /// </summary>
        private BaseRsp SubmitWorkOrder(FullOrder req, string xml)
        {
            if (req == null || string.IsNullOrEmpty(req.WORK_ORDER_ID))
            {
                return Error(TerminalState.ERROR_ID_EXCEPTION, "no work order id");
            }
            if (HasWorkOrderEvent(req.WORK_ORDER_ID, "SUBMITTED"))
            {
                return Error(TerminalState.ERROR_ID_WORKORDER_EXIST, "work order exists");
            }
            AddWorkOrderEvent(req.WORK_ORDER_ID, "SUBMITTED", xml);
            return Succeed(new BaseRsp());
        }

        /// <summary>
        /// Download and install statistics of a work order, recorded in statistics.txt.
        /// </summary>
        private BaseRsp Statistics(string operation, string workOrderId, string xml)
        {
            if (string.IsNullOrEmpty(workOrderId))
            {
                return Error(TerminalState.ERROR_ID_EXCEPTION, "no work order id");
            }
            AppendLine("statistics.txt", operation, workOrderId, xml);
            return Succeed(new BaseRsp());
        }

        private BaseRsp RepUnkownModel(RepUnkownModelReq req)
        {
            if (req == null || (string.IsNullOrEmpty(req.MODEL_NAME) && string.IsNullOrEmpty(req.HID)))
            {
                return Error(TerminalState.ERROR_ID_EXCEPTION, "no model name or hid");
            }
            AppendLine("unknown_models.txt", req.VENDOR_NAME, req.MODEL_NAME, req.OPSYSTEM, req.HID, req.REMARK);
            return Succeed(new BaseRsp());
        }

        private BaseRsp PutFlowGiveData(PutFlowGiveDataReq req)
        {
            if (req == null || req.DATA_LIST == null || req.DATA_LIST.Count == 0)
            {
                return Error(TerminalState.ERROR_ID_EXCEPTION, "no data");
            }
            foreach (PutFlowGiveDataReqData d in req.DATA_LIST)
            {
                AppendLine("flow_reports.txt", "give", d.OPER_USER_ID, d.PHONE_NUM, d.IMEI, d.PACKAGE_COMMAND, d.PACKAGE_COMMAND_NAME, d.CLIENT_DEAL_DATE, d.CLINET_VERSION);
            }
            return Succeed(new BaseRsp());
        }

        private BaseRsp PutFlowGiveClickData(PutFlowClickDataReq req)
        {
            if (req == null || req.DATA_LIST == null || req.DATA_LIST.Count == 0)
            {
                return Error(TerminalState.ERROR_ID_EXCEPTION, "no data");
            }
            foreach (PutFlowClickDataReqData d in req.DATA_LIST)
            {
                AppendLine("flow_reports.txt", "click", d.OPER_USER_ID, d.PHONE_NUM, d.IMEI, d.PACKAGE_COMMAND, d.PACKAGE_COMMAND_NAME, d.CLIENT_DEAL_DATE, d.CLIENT_VERSION);
            }
            return Succeed(new BaseRsp());
        }

        /// <summary>
        /// The MM orders of mm_orders.csv that have no result in mm_results.txt yet.
        /// </summary>
        private BaseRsp GetMmzsData()
        {
            HashSet<string> reported = new HashSet<string>(ReadLines("mm_results.txt").Select(l => l.Split('\t')[0]));
            MMOrderRsp rsp = new MMOrderRsp();
            rsp.ERROR_ID = TerminalState.ERROR_ID_SUCCEED;
            rsp.ERROR_MESS = "OK";
            rsp.DATA_LIST = new List<MMOrderData>();
            foreach (Dictionary<string, string> row in ReadCsv("mm_orders.csv").Where(r => !reported.Contains(r["ID"])))
            {
                MMOrderData data = new MMOrderData();
                foreach (System.Reflection.FieldInfo field in typeof(MMOrderData).GetFields())
                {
                    string value;
                    field.SetValue(data, row.TryGetValue(field.Name, out value) ? value : null);
                }
                rsp.DATA_LIST.Add(data);
            }
            return rsp;
        }

        private BaseRsp PutMmzsResult(MMOrderResultReq req)
        {
            if (req == null || req.DATA_LIST == null || req.DATA_LIST.Count == 0)
            {
                return Error(TerminalState.ERROR_ID_EXCEPTION, "no data");
            }
            foreach (MMOrderResutlData d in req.DATA_LIST)
            {
                AppendLine("mm_results.txt", d.ID, d.RESULT_CODE, d.RESULT_DATE, d.ERR_INFO);
            }
            return Succeed(new BaseRsp());
        }

        private bool HasWorkOrderEvent(string workOrderId, string workOrderEvent)
        {
            return ReadLines("workorders.txt").Any(l => l.StartsWith(workOrderId + "\t" + workOrderEvent + "\t", StringComparison.Ordinal));
        }

        private void AddWorkOrderEvent(string workOrderId, string workOrderEvent, string xml)
        {
            AppendLine("workorders.txt", workOrderId, workOrderEvent, xml);
        }

        /// <summary>
        /// Appends one tab-separated line to a data file.
        /// </summary>
        private void AppendLine(string name, params string[] fields)
        {
            File.AppendAllText(DataFile(name), string.Join("\t", fields.Select(f => (f ?? string.Empty).Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' '))) + "\n");
        }

        private List<string> ReadLines(string name)
        {
            string file = DataFile(name);
            return File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Length > 0).ToList() : new List<string>();
        }

        /// <summary>
        /// The rows of a comma-separated data file, keyed by the names of its first line.
        /// </summary>
        private List<Dictionary<string, string>> ReadCsv(string name)
        {
            List<string> lines = ReadLines(name);
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            if (lines.Count == 0)
            {
                return rows;
            }
            string[] header = lines[0].Split(',');
            foreach (string line in lines.Skip(1))
            {
                string[] values = line.Split(',');
                Dictionary<string, string> row = new Dictionary<string, string>();
                for (int i = 0; i < header.Length; i++)
                {
                    row[header[i]] = i < values.Length ? values[i] : string.Empty;
                }
                rows.Add(row);
            }
            return rows;
        }

        private static bool Same(string a, string b)
        {
            return !string.IsNullOrEmpty(b) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static string Md5Of(string file)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(file))).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        private static T Succeed<T>(T rsp) where T : BaseRsp
        {
            rsp.ERROR_ID = TerminalState.ERROR_ID_SUCCEED;
            rsp.ERROR_MESS = "OK";
            return rsp;
        }

        private static BaseRsp Error(string errorId, string message)
        {
            return new BaseRsp { ERROR_ID = errorId, ERROR_MESS = message };
        }

        /// <summary>
        /// Reads a request document: its &lt;MESSAGE &gt; root is renamed to the type's name, as
        /// BaseRsp.FromString does for replies. Null when it does not parse.
        /// </summary>
        private static T ReadRequest<T>(string xml) where T : class
        {
            string name = typeof(T).Name;
            try
            {
                xml = xml.Replace("<MESSAGE ", "<" + name + " ").Replace("<MESSAGE>", "<" + name + ">").Replace("</MESSAGE>", "</" + name + ">");
                return (T)new XmlSerializer(typeof(T)).Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            }
            catch (Exception ex)
            {
                Console.WriteLine("cannot read " + name + ": " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Writes a reply as &lt;?xml ...?&gt;&lt;MESSAGE &gt;...&lt;/MESSAGE&gt; with no namespaces.
        /// </summary>
        private static string ToMessage(BaseRsp reply)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new XmlSerializer(reply.GetType()).Serialize(writer, reply, namespaces);
            }
            string name = reply.GetType().Name;
            string xml = sb.ToString();
            int end = xml.LastIndexOf("</" + name + ">", StringComparison.Ordinal);
            xml = "<MESSAGE " + xml.Substring(name.Length + 1, end - name.Length - 1) + "</MESSAGE>";
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + xml;
        }
    }
}
