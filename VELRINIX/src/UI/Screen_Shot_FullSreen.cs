using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace VELRINIX.UI
{
    /// <summary>
    /// 全屏显示手机截图
    /// </summary>
    public class Screen_Shot_FullSreen : Form
    {
        private readonly Func<string> mGetLastImage;

        public Screen_Shot_FullSreen(Func<string> getLastImage)
        {
            mGetLastImage = getLastImage;
            WindowState = FormWindowState.Maximized;
            BackgroundImageLayout = ImageLayout.Zoom;
            Click += (sender, e) => Close();
            Load += (sender, e) => ShowLastImage();
        }

        private void ShowLastImage()
        {
            string path = mGetLastImage();
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                BackgroundImage = Image.FromFile(path);
            }
        }
    }
}
