/*
 * A Windows Forms Form acting as the base type for a mobile device, whose virtual members do
 * nothing by default: StartService reports failure, SetDisableTethered is empty, and Identifier
 * and FileTool stay null unless a derived class overrides them.
 */
using System.Net.Sockets;
using System.Web;
using System.Windows.Forms;
using System.Management;
using System.Net.NetworkInformation;
using Nt.Tool;
using ID3;
using System.Data.SQLite;

namespace iPhoneMedia
{
    /// <summary>
    /// 移动端
    /// </summary>
    public class Mobole : Form
    {
        public PhoneTool Tool;

        /// <summary>
        /// The base version leaves SocketInt unchanged and returns false.
        /// </summary>
        public virtual bool StartService(string SeviceName, ref int SocketInt)
        {
            return false;
        }

        /// <summary>
        /// 唯一标识
        /// </summary>
        public virtual string Identifier { get;private set; }

        /// <summary>
        /// 文件系统操作工具，【很重要的一个工具】
        /// </summary>
        public virtual IphoneMobileFileTool FileTool { get; private set; }

        private object m_objSessionLock = new object();

        /// <summary>
        /// 实例化移动端
        /// </summary>
        public Mobole()
        {
        }

        /// <summary>
        /// 更改设置，禁用tethered 连接
        /// </summary>
        public virtual  void SetDisableTethered(string key)
        {
        }
    }
}
