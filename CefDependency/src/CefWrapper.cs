using System;

namespace CefDependency
{
    /// <summary>
    /// 浏览器的封装：页面自定义地址的处理函数，以及拖放到页面的文件
    /// </summary>
    public class CefWrapper
    {
        private static readonly CefWrapper mInstance = new CefWrapper();

        /// <summary>
        /// 页面自定义地址的协议名：velrinix://动作名/?参数
        /// </summary>
        public const string ActionScheme = "velrinix";

        private Func<Uri, ActionResult> mActionHandler;

        public static CefWrapper GetInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// 文件拖放到页面上
        /// </summary>
        public event EventHandler<DragDropEventArgs> DragDrop;

        /// <summary>
        /// 浏览器收到拖放的文件时调用，交给DragDrop
        /// </summary>
        public void Drop(string[] files)
        {
            EventHandler<DragDropEventArgs> handler = DragDrop;
            if (handler != null)
            {
                handler(this, new DragDropEventArgs(files));
            }
        }

        /// <summary>
        /// 注册页面自定义地址（authority为动作名）的处理函数
        /// </summary>
        public void RegisterActionHandler(Func<Uri, ActionResult> actionHandler)
        {
            mActionHandler = actionHandler;
            CefSharp.Cef.RegisterSchemeHandlerFactory(ActionScheme, uri =>
            {
                ActionResult result = mActionHandler(uri);
                return result == null ? null : CefSharp.ResourceHandler.FromStream(result.Stream, result.MimeType);
            });
        }

        /// <summary>
        /// 拖放的参数
        /// </summary>
        public class DragDropEventArgs : EventArgs
        {
            public DragDropEventArgs(string[] files)
            {
                Files = files;
            }

            /// <summary>
            /// 拖放的文件
            /// </summary>
            public string[] Files { get; private set; }
        }
    }
}
