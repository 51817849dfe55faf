/*
 * Shows a topmost dialog describing an available update, filled in by SetUpdateInfo from an
 * UpdateInfo value. The update button empties and recreates the update folder under the startup
 * path, hides this form and opens frmStartUpdate modally with the shared clsLiveUpdate; an OK
 * result closes this form, and any other result shows it again. Cancel, after a yes/no prompt,
 * writes the chosen reminder delay in days to the settings file at the shared SettingPath. Exit
 * requests from the download window are passed on through this form's OnAppExit event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ryCommon;
using System.Runtime.InteropServices;
using ryControls.Controls;
using Tom.Component;




namespace LiveUpdate
{
    public class frmUpdate : Form
    {



        /// <summary>
        /// With bRevert 0, GetSystemMenu returns the window's own system menu, which RemoveXButton
        /// then edits.
        /// </summary>
        [DllImport("USER32.DLL")]
        public static extern int GetSystemMenu(int hwnd, int bRevert);

        [DllImport("USER32.DLL")]
        public static extern int RemoveMenu(int hMenu, int nPosition, int wFlags);

        public frmUpdate()
        {
            InitializeComponent();
        }



        #region 更新辅助类
        [Description("提示文本")]
        public string T_Capion
        {
            set
            {
                label1.Text = value;
            }
            get
            {
                return label1.Text;
            }
        }

        [Description("更新日期")]
        public string T_UpdateDate
        {
            set
            {
                this.label3.Text = value;
            }
            get
            {
                return this.label3.Text;
            }
        }

        [Description("更新版本")]
        public string T_UpdateVer
        {
            set
            {
                this.label5.Text = value;
            }
            get
            {
                return this.label5.Text;
            }
        }

        [Description("更新描述")]
        public string T_UpdateDes
        {
            set
            {
                this.labelTx1.Text = value;
            }
            get
            {
                return this.labelTx1.Text;
            }
        }

        /// <summary>
        /// Parses with Convert.ToDateTime under the current culture and reformats the result as
        /// year, month and day with 年, 月 and 日 after each part; text that fails to parse returns
        /// defValue instead of throwing.
        /// </summary>
        public string ConvertDateStr(string Str, string defValue)
        {
            try
            {
                DateTime date = Convert.ToDateTime(Str);
                return date.ToString("yyyy年MM月dd日");
            }
            catch
            {
                return defValue;
            }
        }

        public void SetUpdateInfo(UpdateInfo e)
        {
            // Only the exact string "auto" picks the first caption; any other value, null
            // included, gets the second caption.
            if (e.UpdateType == "auto")
            {
                T_Capion = "更新提示：发现更新版本！";
            }
            else
            {
                T_Capion = "提示：发现更新可用！";
            }

            // An unparsable date shows the fallback text in place of a date.
            T_UpdateDate = ConvertDateStr(e.UpdateDate, "获取版本信息失败");
            T_UpdateVer = e.UpdateVer;
            T_UpdateDes = e.UpdateDes;
        }

        /// <summary>
        /// Maps the combo box index to days: 0 gives 0, 1 gives 1, 2 gives 7, and no selection (-1)
        /// or any other index gives 0.
        /// </summary>
        [Description("设置多长时间后进行下次更新")]
        public int T_UpdateAfterTime
        {
            get
            {
                switch (comboBox1.SelectedIndex)
                {
                    case 0:
                        {
                            return 0;
                        }
                    case 1:
                        {
                            return 1;
                        }
                    case 2:
                        {
                            return 7;
                        }
                    default:
                        {
                            return 0;
                        }
                }
            }
        }
        #endregion

        public int RemoveXButton(int iHWND)
        {
            // Uses this form's own handle, not the iHWND argument; 0x400 is MF_BYPOSITION, so the
            // item at zero-based position 6 of the system menu is removed.
            int hMenu = GetSystemMenu(this.Handle.ToInt32(), 0);
            return RemoveMenu(hMenu, 6, 0x400);
        }

        private enum FILEOP_FLAGS
        {
            FOF_MULTIDESTFILES = 0x1,
            FOF_CONFIRMMOUSE = 0x2,
            FOF_SILENT = 0x44,
            FOF_RENAMEONCOLLISION = 0x8,
            FOF_NOCONFIRMATION = 0x10,
            FOF_WANTMAPPINGHANDLE = 0x20,
            FOF_ALLOWUNDO = 0x40,
            FOF_FILESONLY = 0x80,
            FOF_SIMPLEPROGRESS = 0x100,
            FOF_NOCONFIRMMKDIR = 0x200,
            FOF_NOERRORUI = 0x400,
            FOF_NOCOPYSECURITYATTRIBS = 0x800,
            FOF_NORECURSION = 0x1000,
        }



        private enum wFunc : int
        {
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004,
        }

        /// <summary>
        /// The marshaler lays these fields out in declaration order to match the native
        /// SHFILEOPSTRUCT, so they must not be reordered.
        /// </summary>
        private struct SHFILEOPSTRUCT
        {
            public IntPtr OwnerWindow;
            public wFunc wFunc;
            public string pFrom;
            public string TargetPath;
            public FILEOP_FLAGS fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll")]
        static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);


        //删除文件夹
        public static int FilesDelete(string path)
        {
            SHFILEOPSTRUCT lpFileOp = new SHFILEOPSTRUCT();
            lpFileOp.wFunc = wFunc.FO_DELETE;
            // pFrom is a list of null-terminated paths that ends with an extra null; the appended
            // \0 and the marshaled terminator together close the list.
            lpFileOp.pFrom = path + "\0";    //注意\0不能省略哦
            lpFileOp.fFlags = FILEOP_FLAGS.FOF_SILENT | FILEOP_FLAGS.FOF_NOERRORUI | FILEOP_FLAGS.FOF_NOCONFIRMATION;
            // FOF_SILENT is declared as 0x44, which contains the 0x40 undo bit; clearing it turns
            // 0x44|0x400|0x10 = 0x454 into 0x414.
            lpFileOp.fFlags &= ~FILEOP_FLAGS.FOF_ALLOWUNDO;
            lpFileOp.fAnyOperationsAborted = false;
            // Any nonzero shell result becomes 1 and success becomes 0.
            if (SHFileOperation(ref lpFileOp) != 0)
                return 1;

            return 0;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Answering No returns early and leaves the dialog open with nothing saved.
            if (MessageBox.Show("想好了吗?真的不打算马上更新！", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No)
            {
                return;
            }
            //保存到配置文件中;
            clsStorage myStorage = new clsStorage();
            // Loads, edits and saves the same file, so the other settings in it are kept and only
            // the UpdateAfterDays value changes.
            myStorage.LoadFromFile(clsUpdateInfo.myLiveUpdate.SettingPath);
            myStorage.SelectNode2("LiveUpdate", "UpdateAfterDays");
            // Stores the reminder delay in days as text where GetVerInfo reads it; for example, the
            // third choice writes "7".
            myStorage.SetAttrValue("value", this.T_UpdateAfterTime.ToString());
            myStorage.SaveToFile(clsUpdateInfo.myLiveUpdate.SettingPath);
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(int hWnd); //设置此窗体为活动窗体 

        private void frmUpdate_Load(object sender, EventArgs e)
        {
            // Fixing the minimum at the designed size lets the window grow but not shrink below
            // its layout.
            this.MinimumSize = this.Size;
            comboBox1.SelectedIndex = 0;
            RemoveXButton(this.Handle.ToInt32());
            SetForegroundWindow(this.Handle.ToInt32());
        }


        private void btnUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                frmStartUpdate wUpdate = new frmStartUpdate();
                //删除缓存文件夹;
                FilesDelete(Application.StartupPath + @"\update");
                Directory.CreateDirectory(Application.StartupPath + @"\update");
                //隐藏当前窗口
                this.Hide();
                // The download window gets the same shared instance, which carries the URL and
                // settings path.
                wUpdate.T_myLiveUpdate = clsUpdateInfo.myLiveUpdate;
                wUpdate.OnAppExit += new OnAppExit(Frm_OnAppExit);
                wUpdate.ShowDialog(this);

                // OK ends the whole dialog; Cancel or a closed window brings this prompt back so
                // the user can choose again.
                if (wUpdate.DialogResult == DialogResult.OK)
                {
                    Close();
                }
                else
                {
                    //把窗体显示出来;
                    this.Show();
                }
            }
            catch
            {
                // Any exception from clearing the folder or from the download window ends up here.
                MessageBox.Show("更新出现异常,你可以到网站下载最新版本!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        public event OnAppExit OnAppExit;
        /// <summary>
        /// Forwards the download window's exit request to this form's subscribers, and from there
        /// to belvoLin.
        /// </summary>
        private void Frm_OnAppExit(object sender, EventArgs e)
        {
            if (OnAppExit != null)
            {
                OnAppExit(sender, e);
            }
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void frmUpdate_Resize(object sender, EventArgs e)
        {
            // Repaints the bordered panel so its drawing follows the new size.
            panelEx1.Refresh();
        }

        #region 窗体设计
        private IContainer components = null;
        private Label label2;
        private ButtonEx btnCancel;
        private ButtonEx btnUpdate;
        private Label label3;
        private ComboBoxEx comboBox1;
        private Label label4;
        private Label label5;
        private ToolTip toolTip1;
        private PanelEx panelEx1;
        private LabelTx label1;
        private Panel panel1;
        private LabelTx labelTx1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// comboBox1 is created hidden, with three items in the same order as the cases of
        /// T_UpdateAfterTime; Load later sets its index to 0, so Cancel stores 0 unless the index
        /// is changed.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmUpdate));
            this.label2 = new Label();
            this.btnCancel = new ButtonEx();
            this.btnUpdate = new ButtonEx();
            this.label3 = new Label();
            this.comboBox1 = new ComboBoxEx();
            this.label4 = new Label();
            this.label5 = new Label();
            this.toolTip1 = new ToolTip(this.components);
            this.panelEx1 = new PanelEx();
            this.panel1 = new Panel();
            this.labelTx1 = new LabelTx();
            this.label1 = new LabelTx();
            this.panelEx1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = Color.Blue;
            this.label2.Location = new Point(12, 34);
            this.label2.Name = "label2";
            this.label2.Size = new Size(59, 12);
            this.label2.TabIndex = 1;
            this.label2.Text = "更新日期：";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.ForeColor = Color.White;
            this.btnCancel.Location = new Point(444, 409);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 32);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消";
            this.toolTip1.SetToolTip(this.btnCancel, "暂不更新");
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnUpdate.ForeColor = Color.White;
            this.btnUpdate.Location = new Point(363, 409);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new Size(75, 32);
            this.btnUpdate.TabIndex = 4;
            this.btnUpdate.Text = "更新";
            this.toolTip1.SetToolTip(this.btnUpdate, "立即更新");
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = Color.Blue;
            this.label3.Location = new Point(77, 34);
            this.label3.Name = "label3";
            this.label3.Size = new Size(29, 12);
            this.label3.TabIndex = 5;
            this.label3.Text = "获取版本信息失败";
            // 
            // comboBox1
            // 
            this.comboBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.comboBox1.DrawMode = DrawMode.OwnerDrawFixed;
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.FlatStyle = FlatStyle.Flat;
            this.comboBox1.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "下次启动时提醒",
            "1天后提醒",
            "7天后提醒"});
            this.comboBox1.Location = new Point(12, 410);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new Size(183, 27);
            this.comboBox1.TabIndex = 6;
            this.comboBox1.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = Color.Blue;
            this.label4.Location = new Point(244, 34);
            this.label4.Name = "label4";
            this.label4.Size = new Size(59, 12);
            this.label4.TabIndex = 7;
            this.label4.Text = "更新版本：";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ForeColor = Color.Blue;
            this.label5.Location = new Point(309, 34);
            this.label5.Name = "label5";
            this.label5.Size = new Size(29, 12);
            this.label5.TabIndex = 8;
            this.label5.Text = "获取版本信息失败";
            // 
            // panelEx1
            // 
            this.panelEx1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panelEx1.Controls.Add(this.panel1);
            this.panelEx1.Location = new Point(12, 49);
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Size = new Size(507, 355);
            this.panelEx1.TabIndex = 9;
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.labelTx1);
            this.panel1.Location = new Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(501, 349);
            this.panel1.TabIndex = 1;
            // 
            // labelTx1
            // 
            this.labelTx1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelTx1.LineDistance = 5;
            this.labelTx1.Location = new Point(4, 4);
            this.labelTx1.Name = "labelTx1";
            this.labelTx1.Size = new Size(494, 19);
            this.labelTx1.TabIndex = 1;
            this.labelTx1.Text = "labelTx1";
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label1.LineDistance = 5;
            this.label1.Location = new Point(10, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(509, 19);
            this.label1.TabIndex = 10;
            this.label1.Text = "label1";
            // 
            // frmUpdate
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(530, 449);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panelEx1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label2);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmUpdate";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "软件更新";
            this.TopMost = true;
            this.Load += new EventHandler(this.frmUpdate_Load);
            this.Resize += new EventHandler(this.frmUpdate_Resize);
            this.panelEx1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }

}
