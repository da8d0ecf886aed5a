// Stand-in for the product's web server: one HttpListener on 127.0.0.1 that serves the files under
// <data>/files at /files/ and answers the requests the client makes, with its own logic over the
// data files in <data>. Each group of requests lives in its own partial file and registers its
// routes in the Register* methods below.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace WebServer
{
    public partial class Server
    {
        /// <summary>
        /// SOAP namespace of the web service operations.
        /// </summary>
        public const string SoapNamespace = "http://tempuri.org/";

        private readonly HttpListener mListener = new HttpListener();
        private readonly Dictionary<string, Action<HttpListenerContext>> mRoutes = new Dictionary<string, Action<HttpListenerContext>>();
        private readonly object mDataLock = new object();

        public string BaseUrl { get; private set; }

        public string DataDir { get; private set; }

        /// <summary>
        /// Starts serving on http://127.0.0.1:port/ from the data folder.
        /// </summary>
        public static Server Start(int port, string dataDir)
        {
            Server server = new Server();
            server.DataDir = Path.GetFullPath(dataDir);
            server.BaseUrl = "http://127.0.0.1:" + port + "/";
            server.mRoutes["/files/"] = server.ServeFile;
            server.RegisterSoap();
            server.RegisterLogin();
            server.RegisterMonitor();
            server.RegisterUpgrade();
            server.RegisterMobileLogin();
            server.mListener.Prefixes.Add(server.BaseUrl);
            server.mListener.Start();
            new Thread(server.Listen) { IsBackground = true }.Start();
            return server;
        }

        public void Stop()
        {
            mListener.Close();
        }

        partial void RegisterSoap();

        partial void RegisterLogin();

        partial void RegisterMonitor();

        partial void RegisterUpgrade();

        partial void RegisterMobileLogin();

        private void Listen()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = mListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(o => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            Console.WriteLine("{0} {1}", context.Request.HttpMethod, context.Request.Url.PathAndQuery);
            try
            {
                foreach (KeyValuePair<string, Action<HttpListenerContext>> route in mRoutes)
                {
                    if (path.StartsWith(route.Key, StringComparison.OrdinalIgnoreCase))
                    {
                        lock (mDataLock)
                        {
                            route.Value(context);
                        }
                        return;
                    }
                }
                Reply(context, 404, "text/plain", "not found");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Reply(context, 500, "text/plain", ex.Message);
            }
        }

        /// <summary>
        /// Full path of a file in the data folder.
        /// </summary>
        public string DataFile(string name)
        {
            return Path.Combine(DataDir, name);
        }

        private void ServeFile(HttpListenerContext context)
        {
            string relative = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Substring("/files/".Length));
            string root = Path.GetFullPath(DataFile("files")) + Path.DirectorySeparatorChar;
            string file = Path.GetFullPath(Path.Combine(root, relative));
            if (!file.StartsWith(root, StringComparison.Ordinal) || !File.Exists(file))
            {
                Reply(context, 404, "text/plain", "not found");
                return;
            }
            byte[] data = File.ReadAllBytes(file);
            long start = 0;
            string range = context.Request.Headers["Range"];
            if (range != null && range.StartsWith("bytes=") && range.EndsWith("-"))
            {
                start = Math.Min(long.Parse(range.Substring(6, range.Length - 7)), data.Length);
                context.Response.StatusCode = 206;
                context.Response.AddHeader("Content-Range", "bytes " + start + "-" + (data.Length - 1) + "/" + data.Length);
            }
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = data.Length - start;
            context.Response.OutputStream.Write(data, (int)start, (int)(data.Length - start));
            context.Response.Close();
        }

        /// <summary>
        /// Writes a whole reply.
        /// </summary>
        public static void Reply(HttpListenerContext context, int status, string contentType, string body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body ?? string.Empty);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Reads a SOAP 1.1 call: the operation is the first element of the body, its argument the
        /// text of that element's first child.
        /// </summary>
        public static void ReadSoapCall(HttpListenerContext context, out string operation, out string argument)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(context.Request.InputStream);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
            XmlElement call = (XmlElement)doc.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
            operation = call.LocalName;
            argument = call.FirstChild == null ? string.Empty : call.FirstChild.InnerText;
        }

        /// <summary>
        /// Writes a SOAP 1.1 reply: &lt;opResponse&gt;&lt;opResult&gt;result&lt;/opResult&gt;&lt;/opResponse&gt;.
        /// </summary>
        public static void WriteSoapResult(HttpListenerContext context, string operation, string result)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = false;
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                writer.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteStartElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteStartElement(operation + "Response", SoapNamespace);
                writer.WriteElementString(operation + "Result", SoapNamespace, result);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            Reply(context, 200, "text/xml", sb.ToString().Replace("encoding=\"utf-16\"", "encoding=\"utf-8\""));
        }
    }
}
