// Stand-in for the CefSharp browser control (CefSharp.WinForms.ChromiumWebBrowser) and the page it
// shows: it renders nothing. Every script the program runs is written to standard output as one
// line "js: <script>". Once the program binds its page object (RegisterJsObject), each line read
// from standard input, a JSON array ["Method", arg1, ...], calls that public method of the bound
// object on the UI thread and prints "=> <returned value>" ("=> undefined" for a void method,
// "=> error: <message>" when the call fails). A line that is an address of a scheme the program
// registered (Cef.RegisterSchemeHandlerFactory) is a request the page makes: its answer is printed as
// "<= <mime type> <length> bytes" (": <content>" after it for text) or "<= 404". A line
// "drop: <path>;<path>..." is files dropped on the browser: it raises DragEnter and, when the host
// accepts them, DragDrop with the paths as a file drop. At the end of
// standard input the page closes the window, as the page's close button would.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CefSharp.WinForms
{
    /// <summary>
    /// The browser control: scripts go to standard output, page calls come from standard input.
    /// </summary>
    public class ChromiumWebBrowser : Control
    {
        private static readonly object mOutputLock = new object();

        private object mBoundObject;

        private Thread mPageThread;

        public ChromiumWebBrowser(string address)
        {
            Address = address;
        }

        /// <summary>
        /// The address of the page; nothing is loaded.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Runs a script in the page: written to standard output.
        /// </summary>
        public void ExecuteScript(string script)
        {
            WriteLine("js: " + script);
        }

        /// <summary>
        /// Evaluates a script in the page: written to standard output; the page returns nothing.
        /// </summary>
        public object EvaluateScript(string script)
        {
            WriteLine("js: " + script);
            return null;
        }

        /// <summary>
        /// Binds the object whose public methods the page calls, and starts reading the page's calls
        /// from standard input.
        /// </summary>
        public void RegisterJsObject(string name, object objectToBind)
        {
            mBoundObject = objectToBind;
            if (mPageThread != null)
            {
                return;
            }
            mPageThread = new Thread(ReadPageCalls);
            mPageThread.IsBackground = true;
            mPageThread.Start();
        }

        private void ReadPageCalls()
        {
            while (!IsHandleCreated)
            {
                Thread.Sleep(50);
            }
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                string answer;
                Uri address;
                if (line.StartsWith("drop: "))
                {
                    Invoke(new Action(() => Drop(line.Substring(6).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))));
                    continue;
                }
                if (!line.TrimStart().StartsWith("[") && Uri.TryCreate(line.Trim(), UriKind.Absolute, out address) && Cef.HandlerOf(address) != null)
                {
                    WriteLine("<= " + Request(address));
                    continue;
                }
                try
                {
                    JArray call = JArray.Parse(line);
                    answer = (string)Invoke(new Func<string>(() => CallBoundObject(call)));
                }
                catch (Exception ex)
                {
                    answer = "error: " + ex.Message;
                }
                WriteLine("=> " + answer);
            }
            BeginInvoke(new Action(() =>
            {
                Form form = FindForm();
                if (form != null)
                {
                    form.Close();
                }
            }));
        }

        private void Drop(string[] files)
        {
            DragEventArgs drag = new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
            OnDragEnter(drag);
            if (drag.Effect != DragDropEffects.None)
            {
                OnDragDrop(drag);
            }
        }

        private static string Request(Uri address)
        {
            ResourceHandler response = Cef.HandlerOf(address)(address);
            if (response == null)
            {
                return "404";
            }
            using (MemoryStream content = new MemoryStream())
            {
                response.Stream.CopyTo(content);
                response.Stream.Dispose();
                string answer = response.MimeType + " " + content.Length + " bytes";
                return response.MimeType.StartsWith("text/") ? answer + ": " + Encoding.UTF8.GetString(content.ToArray()) : answer;
            }
        }

        private string CallBoundObject(JArray call)
        {
            string methodName = (string)call[0];
            JToken[] args = call.Skip(1).ToArray();
            MethodInfo method = mBoundObject.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                return "error: no method " + methodName + " with " + args.Length + " arguments";
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                values[i] = args[i].ToObject(parameters[i].ParameterType);
            }
            object result;
            try
            {
                result = method.Invoke(mBoundObject, values);
            }
            catch (TargetInvocationException ex)
            {
                return "error: " + ex.InnerException.GetType().Name + ": " + ex.InnerException.Message;
            }
            if (method.ReturnType == typeof(void))
            {
                return "undefined";
            }
            if (result == null || result is string)
            {
                return result == null ? "null" : (string)result;
            }
            return JsonConvert.SerializeObject(result);
        }

        private static void WriteLine(string text)
        {
            lock (mOutputLock)
            {
                Console.Out.WriteLine(text);
                Console.Out.Flush();
            }
        }
    }
}
