using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NewAutoUpgrade.FromUI;

namespace NewAutoUpgrade
{
    static class Program
    {
        /// <summary>
        /// NewAutoUpgrade.exe [UserId [ChannelId [RegionId [ClientVersionId]]]] [silent]：
        /// 参数按位置填入 Arg，任意位置的 silent 表示静默升级
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            List<string> values = new List<string>();
            foreach (string arg in args)
            {
                if (arg.Equals("silent", StringComparison.OrdinalIgnoreCase))
                {
                    Arg.IsSilent = true;
                }
                else
                {
                    values.Add(arg);
                }
            }
            Arg.UserId = values.Count > 0 ? values[0] : null;
            Arg.ChannelId = values.Count > 1 ? values[1] : null;
            Arg.RegionId = values.Count > 2 ? values[2] : null;
            Arg.ClientVersionId = values.Count > 3 ? values[3] : null;
            Logger.Logger.GetLogger(typeof(Program)).Info("启动升级器：" + string.Join(" ", args));

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
