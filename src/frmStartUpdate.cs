/*
 * Shows the progress of one download run by the clsLiveUpdate in T_myLiveUpdate, which has to be
 * set before the form loads. Load subscribes to ProgressChanged and starts the download. Each
 * event is marshalled to the form's thread, where it moves the bar and status text; on completion
 * it starts the downloaded file, raises OnAppExit and closes with OK. Cancel stops the download
 * and closes with Cancel, and FormClosed unsubscribes so the shared updater stops calling a closed
 * form.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ryControls.Controls;

namespace LiveUpdate
{
    /// <summary>
    /// 下载更新窗口：下载 DownUrl，完成后启动下载的文件，并要求主程序退出。
    /// </summary>
    public class frmStartUpdate : Form
    {
        public frmStartUpdate()
        {
            InitializeComponent();
        }

        [Description("下载用的更新类")]
        public clsLiveUpdate T_myLiveUpdate { get; set; }

        public event OnAppExit OnAppExit;

        private void frmStartUpdate_Load(object sender, EventArgs e)
        {
            T_myLiveUpdate.ProgressChanged += new LiveUpdateProgressChanged(T_myLiveUpdate_ProgressChanged);
            T_myLiveUpdate.StartDownload();
        }

        //下载线程中激发，转到窗体线程显示
        private void T_myLiveUpdate_ProgressChanged(object sender, LiveUpdateEventArgs e)
        {
            this.Invoke(new LiveUpdateProgressChanged(ShowProgress), sender, e);
        }

        private void ShowProgress(object sender, LiveUpdateEventArgs e)
        {
            // The cast truncates, so 99.7 shows as 99; ProgressBar throws for a value outside its
            // range, which is 0 to 100 by default.
            progressBar1.Value = (int)e.CurrProgress;
            label1.Text = e.CurrentStatus;
            if (e.IsCompleted)
            {
                //启动下载的文件，并通知主程序退出
                Process.Start(e.CurrentFileName);
                if (OnAppExit != null)
                {
                    OnAppExit(this, EventArgs.Empty);
                }
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            T_myLiveUpdate.StopDownload();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// A new delegate for the same instance and method compares equal, so -= removes the one
        /// added in Load.
        /// </summary>
        private void frmStartUpdate_FormClosed(object sender, FormClosedEventArgs e)
        {
            //更新类是共用的，关闭后不再接收进度
            T_myLiveUpdate.ProgressChanged -= new LiveUpdateProgressChanged(T_myLiveUpdate_ProgressChanged);
        }

        #region 窗体设计
        private ProgressBar progressBar1;
        private Label label1;
        private ButtonEx btnCancel;

        private void InitializeComponent()
        {
            this.progressBar1 = new ProgressBar();
            this.label1 = new Label();
            this.btnCancel = new ButtonEx();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new Point(12, 12);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(376, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.ForeColor = Color.Blue;
            this.label1.Location = new Point(12, 44);
            this.label1.Name = "label1";
            this.label1.Size = new Size(295, 36);
            this.label1.TabIndex = 1;
            this.label1.Text = "准备下载！";
            // 
            // btnCancel
            // 
            this.btnCancel.ForeColor = Color.White;
            this.btnCancel.Location = new Point(313, 46);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 32);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // frmStartUpdate
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(400, 90);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.Name = "frmStartUpdate";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "正在下载更新";
            this.TopMost = true;
            this.Load += new EventHandler(this.frmStartUpdate_Load);
            this.FormClosed += new FormClosedEventHandler(this.frmStartUpdate_FormClosed);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
