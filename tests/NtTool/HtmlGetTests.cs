using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Nt.Tool;
using Xunit;

namespace Tests.NtTool
{
    public class HtmlGetTests
    {
        [Fact]
        public void FormIsPostedAndReplyRead()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/echo/";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                Task server = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    byte[] reply = System.Text.Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + body);
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                });

                string result = HtmlGet.SendRequest("name=店", url);

                server.Wait();
                Assert.Equal("POST name=店", result);
            }
        }
    }
}
