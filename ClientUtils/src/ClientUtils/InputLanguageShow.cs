/*
 * A small borderless, topmost window, hidden from the taskbar, that shows an image and a text
 * label for the current input language. The user can drag it by the label and click the image to
 * switch languages through InputLanguageUtil. It keeps focus from moving to itself in two ways:
 * construction clears the Selectable style on every child control through reflection, and
 * mouse-activation messages are answered with no-activate. ShowChangeInputLanguage updates the
 * label and image; images for known cultures come from embedded resources.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ClientUtils
{
    public class InputLanguageShow : Form
    {
        /// <summary>
        /// Win32 message sent when a click would activate the window; replying MA_NOACTIVATE
        /// refuses activation while still delivering the click.
        /// </summary>
        const int WM_MOUSEACTIVATE = 0x0021;
        const int MA_NOACTIVATE = 3;

        private System.ComponentModel.IContainer components;
        private Label m_lblDescription;
        private PictureBox m_pbImage;

        private Point formPoint;
        /// <summary>
        /// Argument pair reused on every reflective call: SetStyle(ControlStyles.Selectable,
        /// false).
        /// </summary>
        private object[] SetControlStyleArgs = new object[] { ControlStyles.Selectable, false };
        MethodInfo SetControlStyleMethod;
        public InputLanguageShow()
        {
            InitializeComponent();
            // SetStyle is protected on Control, so it is fetched through reflection; it is looked
            // up via Button, but because it is declared on Control it can be invoked on the Label
            // and PictureBox too.
            this.SetControlStyleMethod = typeof(Button).GetMethod("SetStyle", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
            // Must follow InitializeComponent, since the child controls only exist after it runs.
            this.SetChildControlNoFocus(this);
            DoubleBuffered = true;
            this.SetStyle(ControlStyles.Selectable, false);
            this.TopMost = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// 切换输入方式
        /// </summary>
        public void ShowChangeInputLanguage(InputLanguage inputLanguage)
        {
            // Only en-US and zh-CN get a localized label and an image. Any other culture shows its
            // name and keeps whatever image was shown before.
            switch (inputLanguage.Culture.Name)
            {
                case "en-US":
                    this.m_lblDescription.Text = "英语(美国)";
                    this.m_pbImage.Image = this.getImage(inputLanguage.Culture.Name + ".png");
                    break;
                case "zh-CN":
                    this.m_lblDescription.Text = "中文(简体，中国)";
                    this.m_pbImage.Image = this.getImage(inputLanguage.Culture.Name + ".png");
                    break;
                default:
                    this.m_lblDescription.Text = inputLanguage.Culture.Name;
                    break;
            }

            // Refresh repaints right away instead of waiting for the next paint cycle.
            this.m_lblDescription.Refresh();
            this.m_pbImage.Refresh();
        }

        public Image getImage(String str)
        {
            // 从资源数据中获取图片数据
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            // The resource name is the assembly name, then ".Image.", then the file, e.g.
            // "en-US.png"; a resource under that exact name must be embedded.
            Bitmap bm = new Bitmap(asm.GetManifestResourceStream(asm.GetName().Name + ".Image." + str));

            return bm;
        }
        #region 拖动代码

        private void Form2_Load(object sender, EventArgs e)
        {
            // Matches the 26-pixel client height set in InitializeComponent.
            this.Height = 26;

            Point ss_location = new Point();
            // Places the window 100 pixels in from the right and bottom edges of the primary
            // screen's working area.
            ss_location.X = Screen.PrimaryScreen.WorkingArea.Width - this.Width - 100;
            ss_location.Y = Screen.PrimaryScreen.WorkingArea.Height - this.Height - 100;
            this.Location = ss_location;
        }

        /// <summary>
        /// 切换输入法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_pbImage_Click(object sender, EventArgs e)
        {
            InputLanguageUtil.ChangeInputLanguage();
        }
        /// <summary>
        /// 可拖动窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_lblDescription_MouseDown(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Left == e.Button)
            {
                // Records the grab point; with no border this equals e.Location inside the label.
                Point point = this.PointToScreen(e.Location);
                this.formPoint = new Point(point.X - this.Left, point.Y - this.Top);
            }
        }

        /// <summary>
        /// 窗体移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_lblDescription_MouseMove(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Left == e.Button)
            {
                Point point = Control.MousePosition;
                Label label = sender as Label;
                // Keeps the grabbed point under the cursor. With the label at (35,7), a grab at
                // (10,5) and the cursor at (500,300), the form moves to (455,288), and 455+35+10 =
                // 500.
                this.Location = new Point(point.X - this.formPoint.X - label.Location.X, point.Y - this.formPoint.Y - label.Location.Y);
            }
        }
        #endregion


        /// <summary>
        /// 去除活动属性 半透明闪屏bug
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // Clicks still reach the controls, but the window is not activated, so focus stays
            // with the window the user was typing in.
            if (m.Msg == WM_MOUSEACTIVATE)
            {
                m.Result = (IntPtr)MA_NOACTIVATE;
                return;
            }
            base.WndProc(ref m);
        }

        protected override bool ShowWithoutActivation
        {
            get { return false; }
        }

        /// <summary>
        /// 子控件实现不获取焦点
        /// </summary>
        /// <param name="ctrl"></param>
        private void SetChildControlNoFocus(Control ctrl)
        {
            // Recurses through the whole control tree, clearing Selectable on every descendant but
            // not on ctrl itself.
            if (ctrl.HasChildren)
            {
                foreach (Control control in ctrl.Controls)
                {
                    this.SetControlNoFocus(control);
                }
            }
        }
        /// <summary>
        /// 设置控件不获取焦点
        /// </summary>
        /// <param name="ctrl"></param>
        private void SetControlNoFocus(Control ctrl)
        {
            this.SetControlStyleMethod.Invoke(ctrl, this.SetControlStyleArgs);
            this.SetChildControlNoFocus(ctrl);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout: a 30×18 image at (3,4) and a label at (35,7), in a 147×26 client area.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputLanguageShow));
            this.m_lblDescription = new System.Windows.Forms.Label();
            this.m_pbImage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_pbImage)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lblDescription
            // 
            this.m_lblDescription.BackColor = System.Drawing.Color.Transparent;
            this.m_lblDescription.Location = new System.Drawing.Point(35, 7);
            this.m_lblDescription.Name = "m_lblDescription";
            this.m_lblDescription.Size = new System.Drawing.Size(110, 12);
            this.m_lblDescription.TabIndex = 0;
            this.m_lblDescription.Text = "m_lblDescription";
            this.m_lblDescription.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_lblDescription_MouseDown);
            this.m_lblDescription.MouseMove += new System.Windows.Forms.MouseEventHandler(this.m_lblDescription_MouseMove);
            // 
            // m_pbImage
            // 
            this.m_pbImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_pbImage.Image = ((System.Drawing.Image)(resources.GetObject("m_pbImage.Image")));
            this.m_pbImage.Location = new System.Drawing.Point(3, 4);
            this.m_pbImage.Margin = new System.Windows.Forms.Padding(0);
            this.m_pbImage.Name = "m_pbImage";
            this.m_pbImage.Size = new System.Drawing.Size(30, 18);
            this.m_pbImage.TabIndex = 1;
            this.m_pbImage.TabStop = false;
            this.m_pbImage.Click += new System.EventHandler(this.m_pbImage_Click);
            // 
            // InputLanguageShow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(147, 26);
            this.Controls.Add(this.m_pbImage);
            this.Controls.Add(this.m_lblDescription);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "InputLanguageShow";
            this.ShowInTaskbar = false;
            this.Text = "Form2";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Form2_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_pbImage)).EndInit();
            this.ResumeLayout(false);

        }

    }
}
