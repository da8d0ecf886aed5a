using System.Text;

namespace Nt.Tool
{
    using System.IO;
    using System.Net;
    using System.Collections.Specialized;
    using System.Reflection;
 

    public class HtmlGet
    {
        /// <summary>
        /// Downloads the raw bytes first and decodes them with the named encoding, so the caller
        /// picks the charset. An unknown encoding name or a failed download throws; nothing is
        /// caught here.
        /// </summary>
        public static string GetHTML(string url, string encoding)
        {
            WebClient ws = new WebClient();
            ws.Credentials = CredentialCache.DefaultCredentials;
            ws.Headers.Set("User-Agent", "Microsoft Internet Explorer");
            byte[] _data = ws.DownloadData(url);
            return Encoding.GetEncoding(encoding).GetString(_data);
        }


        /// <summary>
        /// Posts param as a UTF-8 form body and returns the reply text. GetResponse throws for
        /// error statuses, so only non-error statuses other than 200, such as 204, reach the
        /// empty-string return.
        /// </summary>
        public static string SendRequest(string param, string url)
        {
            //Create an encoding object to make sure the data is 
            //in UTF-8 and is encoded for transport.
            UTF8Encoding encoding = new UTF8Encoding();

            //Store the data that is to be sent to the server.
            byte[] byte1 = encoding.GetBytes(param);

            //Create the request object. In this case we need to
            //create a HttpWebRequest by using the Create method
            //on the HttpWebRequest object.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // Must be the byte count, not the character count: "a=é" is 3 characters but 4 UTF-8
            // bytes.
            request.ContentLength = byte1.Length;

            //Adding the necessary headers.
            //Read more @http://msdn.microsoft.com/en-us/library/system.net.httpwebrequest.headers.aspx

            SetHeaderValue(request.Headers, "User-Agent", "Microsoft Internet Explorer");

            //Open a stream to write the request to the server.
            Stream newStream = request.GetRequestStream();
            newStream.Write(byte1, 0, byte1.Length);

            //Remember to close the connection. 
            newStream.Close();

            // The body stream must be written and closed before asking for the response.
            HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();

            //Make sure we got what we wanted.
            if (webResponse.StatusCode.ToString() != "OK")
            {
                webResponse.Close();
                return "";
            }

            //Read the response.
            StreamReader readStream = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);
            string result = readStream.ReadToEnd();
            readStream.Close();
            webResponse.Close();
            return result;

        }

        /// <summary>
        /// Same POST, but encoded as ASCII, so non-ASCII characters are sent as '?'. Any exception,
        /// including an error status thrown by GetResponse, gives false.
        /// </summary>
        public static bool SendRequestIs(string param, string url)
        {
            //Create an encoding object to make sure the data is 
            //in ASCII and is encoded for transport.
            ASCIIEncoding encoding = new ASCIIEncoding();

            //Store the data that is to be sent to the server.
            try
            {
                byte[] byte1 = encoding.GetBytes(param);

                //Create the request object. In this case we need to
                //create a HttpWebRequest by using the Create method
                //on the HttpWebRequest object.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = byte1.Length;

                //Adding the necessary headers.
                //Read more @http://msdn.microsoft.com/en-us/library/system.net.httpwebrequest.headers.aspx

                SetHeaderValue(request.Headers, "User-Agent", "Microsoft Internet Explorer");

                //Open a stream to write the request to the server.
                Stream newStream = request.GetRequestStream();
                newStream.Write(byte1, 0, byte1.Length);

                //Remember to close the connection. 
                newStream.Close();

                HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();
                // The status is read before closing the response, which releases the connection.
                HttpStatusCode statusCode = webResponse.StatusCode;
                webResponse.Close();

                //Make sure we got what we wanted.
                if (statusCode.ToString() != "OK")
                {
                    return false;
                }

                return true;
            }
            catch
            {
                return false;            
            }
        }

        /// <summary>
        /// User-Agent is a restricted header, and setting it through the Headers indexer throws.
        /// This writes into the collection's non-public InnerCollection instead. If that property
        /// is absent, no header is set.
        /// </summary>
        public static void SetHeaderValue(
                WebHeaderCollection header, string name, string value)
        {
            var property = typeof(WebHeaderCollection).GetProperty(
                "InnerCollection",
                 BindingFlags.Instance | BindingFlags.NonPublic);
            if (property != null)
            {
                var collection = property.GetValue(header, null)
                    as NameValueCollection;
                collection[name] = value;
            }
        }

    }
}
