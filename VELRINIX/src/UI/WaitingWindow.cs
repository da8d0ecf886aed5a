using System.Windows.Forms;

namespace VELRINIX.UI
{
    /// <summary>
    /// 启动时显示的等待窗口
    /// </summary>
    public class WaitingWindow : Form
    {
        private static WaitingWindow mInstance;

        private readonly ProgressBar mProgressBar;

        private WaitingWindow()
        {
            Text = "VELRINIX";
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            Width = 300;
            Height = 24;
            mProgressBar = new ProgressBar();
            mProgressBar.Dock = DockStyle.Fill;
            Controls.Add(mProgressBar);
        }

        public static WaitingWindow GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new WaitingWindow();
            }
            return mInstance;
        }

        /// <summary>
        /// 设置进度（0-100）
        /// </summary>
        public void SetProgressValue(int value)
        {
            mProgressBar.Value = value;
        }
    }
}
