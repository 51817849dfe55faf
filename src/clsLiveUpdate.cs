/*
 * Checks whether a newer build of the running program, or newer data, is on offer, and can then
 * download the update file. StartLiveUpdate runs GetVerInfo on a worker thread. GetVerInfo reads
 * throttle settings from a local XML file, reads the server's version file and compares its values
 * with versions taken from the executable's assembly. When an update is found it sets DownUrl and
 * UpdateType, and StartDownload then fetches DownUrl on a second thread and reports progress.
 * Events are raised on the owner form's thread when a form is given, and otherwise on the worker
 * thread.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;


namespace LiveUpdate
{
    /// <summary>
    /// LiveUpdate 的摘要说明。
    /// </summary>
    public class clsLiveUpdate
    {
        #region 属性定义
        /// <summary>
        /// 供客户端判断更新类型
        /// </summary>
        public UpdateInfo UpdateType
        {
            // Assigned only when GetVerInfo finds an update and the current user passes the
            // test-user filter, so before that, or when there is no update, it holds the default
            // value of UpdateInfo.
            get { return m_UpdateType; }
        }


        /// <summary>
        /// 服务器版本文件地址
        /// </summary>
        public string UpdateUrl;

        /// <summary>
        /// Filled by GetVer from the server's SoftVersion string in the same encoded form as
        /// MySoftVer and MySoftRVer, so the three can be compared as plain doubles.
        /// </summary>
        private double SoftVer = 0;
        private double ReVer = 0;
        private string SoftDate = "";
        private string SoftUpdateDes = "";

        /// <summary>
        /// Server data version; compared with MyDataVer only when no software update is found.
        /// </summary>
        private double DataVer = 0;
        private string DataDate = "";
        private string DataUpdateDes = "";

        /// <summary>
        /// One of these two is copied into DownUrl, depending on whether the update found is for
        /// the software or for the data.
        /// </summary>
        private string FileUpdateUrl = "";
        private string DbUpdateUrl = "";

        //客户端登录用户,判断零时更新
        public string CurUserId = "";

        //每检测一次后， N 天 内确定不再检测
        private int UpdateAfterTime = 0;

        //配置文件
        public string SettingPath = "";

        //定义客户端当前信息
        public double MySoftVer = 0;
        /// <summary>
        /// Build and revision encoded like AssemblyReVersion; it only matters when MySoftVer equals
        /// the server's SoftVer.
        /// </summary>
        public double MySoftRVer = 0;
        /// <summary>
        /// The constructor sets this to 0, so any positive DataVer on the server counts as a data
        /// update unless the caller sets the real value first.
        /// </summary>
        public double MyDataVer = 0;//软件数据版本

        //定义客户端当前操作信息
        public string SaveFileName = "temp.exe";

        //要更新的客户端信息
        public string DownUrl = "";


        //升级类型
        private UpdateInfo m_UpdateType;

        //每间隔多少小时检测更新
        public int UpdateLoopHours = 0;

        #endregion



        #region 事件定义
        /// <summary>
        /// 读取版本信息完成后激发
        /// </summary>
        [System.ComponentModel.Description("读取版本信息完成后激发")]
        public event EventHandler OnReadComplete;
        /// <summary>
        /// 没有版本更新时激发
        /// </summary>
        [System.ComponentModel.Description("没有版本更新时激发")]
        public event EventHandler OnNoUpdate;
        /// <summary>
        /// 发现新版本时激发
        /// </summary>
        [System.ComponentModel.Description("发现新版本时激发")]
        public event UpdateHandler OnUpdateComplete;

        /// <summary>
        /// 发生错误后激发
        /// </summary>
        [System.ComponentModel.Description("发生错误后激发")]
        public event ErrorHandler OnHappenError;

        /// <summary>
        /// 更新进度变化后激发
        /// </summary>
        [System.ComponentModel.Description("更新进度变化后激发")]
        public event LiveUpdateProgressChanged ProgressChanged;
        #endregion



        #region Delegate定义
        /// <summary>
        /// Signatures for OnUpdateComplete and OnHappenError, which pass their info struct directly
        /// and carry no sender.
        /// </summary>
        public delegate void UpdateHandler(UpdateInfo e);
        public delegate void ErrorHandler(UpdateErrorInfo e);
        //仅判断版本之用的 线程函数定义
        private Thread threadOne = null;
        /// <summary>
        /// 启动判断更新线程
        /// </summary>
        public void StartLiveUpdate()
        {
            // Each call starts a new thread, so handlers must expect to be raised from it unless
            // ParentForm is set.
            threadOne = new Thread(new ThreadStart(this.GetVerInfo));
            threadOne.Start();
        }
        #endregion

        #region 窗体执行线程方式调用定义


        /// <summary>
        /// When non-null, every event is marshaled onto this form's UI thread; Control.BeginInvoke
        /// and Invoke need the form's window handle to exist by the time an event fires.
        /// </summary>
        public System.Windows.Forms.Form ParentForm;
        /// <summary>
        /// One instance is reused for every ProgressChanged event, so handlers see its fields
        /// overwritten on the next report.
        /// </summary>
        LiveUpdateEventArgs _LiveUpdateEventArgs;
        #endregion


        //构造函数，先检测版本号
        public clsLiveUpdate(System.Windows.Forms.Form ower)
        {
            UpdateUrl = "";
            SoftDate = "";
            SoftUpdateDes = "";
            DataDate = "";
            DataUpdateDes = "";
            FileUpdateUrl = "";
            DbUpdateUrl = "";
            CurUserId = "";
            SettingPath = "";
            SaveFileName = "temp.exe";
            DownUrl = "";
            _LiveUpdateEventArgs = new LiveUpdateEventArgs();

            ParentForm = ower;
            // Both values are read from the executable's own assembly version, so an update is
            // only detected when the server publishes a higher number than the one the program was
            // built with.
            MySoftVer = AssemblyVersion;
            MySoftRVer = AssemblyReVersion;


            // The local settings file holds the throttle values and the last check time that
            // GetVerInfo reads and writes back.
            SettingPath = System.Windows.Forms.Application.StartupPath + @"\belvoLin.xml";
            MyDataVer = 0;
        }

        #region 版本信息
        public double AssemblyVersion
        {
            get
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFile(Application.ExecutablePath);
                System.Version Ver = assembly.GetName().Version;
                //次版本号补足5位再比较，1.10 才大于 1.9
                return Convert.ToDouble(Ver.Major.ToString() + "." + Ver.Minor.ToString("00000"));
            }
        }
        public double AssemblyReVersion
        {
            get
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFile(Application.ExecutablePath);
                System.Version Ver = assembly.GetName().Version;
                // Build and revision are encoded the same way, with the revision padded to five
                // digits.
                return Convert.ToDouble(Ver.Build.ToString() + "." + Ver.Revision.ToString("00000"));
            }
        }
        #endregion
        #region 转换
        /// <summary>
        /// 转换，异常返回默认
        /// </summary>
        /// <param name="Str"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public double ConvertDouble(string Str, double defValue)
        {
            // Any conversion failure, such as an empty or non-numeric string, returns defValue
            // rather than throwing.
            try { return Convert.ToDouble(Str); }
            catch
            { return defValue; }
        }
        /// <summary>
        /// 转换，异常返回默认
        /// </summary>
        /// <param name="Str"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public int ConvertInt(string Str, int defValue)
        {
            try { return Convert.ToInt32(Str); }
            catch
            { return defValue; }
        }
        /// <summary>
        /// 转换，异常返回默认
        /// </summary>
        /// <param name="Str"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public DateTime ConvertDateTime(string Str, DateTime defValue)
        {
            try { return Convert.ToDateTime(Str); }
            catch
            { return defValue; }
        }
        #endregion

        #region 委托

        private void OnNoUpdateByThread()
        {
            if (this.OnNoUpdate != null)
            {
                //激发OnNoUpdate事件
                this.OnNoUpdate(this, new EventArgs());
            }
        }
        private delegate void VoidThreadHandler();
        /// <summary>
        /// Each *_T helper picks how an event is raised: BeginInvoke posts it to the form's thread
        /// and returns at once, while with no form the handler runs synchronously on the calling
        /// thread.
        /// </summary>
        private void OnNoUpdate_T()
        {
            if (ParentForm != null)
            {
                // The worker thread does not wait for the handler, so GetVerInfo may finish before
                // any posted event has run.
                ParentForm.BeginInvoke(new VoidThreadHandler(this.OnNoUpdateByThread));
            }
            else
            {
                OnNoUpdateByThread();
            }
        }

        private void OnReadCompleteByThread()
        {
            if (this.OnReadComplete != null)
            {
                //激发OnReadComplete事件
                this.OnReadComplete(this, new EventArgs());
            }
        }
        private void OnReadComplete_T()
        {
            if (ParentForm != null)
            {
                ParentForm.BeginInvoke(new VoidThreadHandler(this.OnReadCompleteByThread));
            }
            else
            {
                OnReadCompleteByThread();
            }
        }

        private delegate void UpdateInfoThreadHandler(UpdateInfo e);

        private void OnUpdateCompleteByThread(UpdateInfo e)
        {
            if (this.OnUpdateComplete != null)
            {
                //激发OnUpdateComplete事件
                this.OnUpdateComplete(e);
            }
        }
        // 线程异步调用事件
        private void OnUpdateComplete_T(UpdateInfo e)
        {
            if (ParentForm != null)
            {
                // BeginInvoke passes the struct to the handler through an object array.
                ParentForm.BeginInvoke(new UpdateInfoThreadHandler(this.OnUpdateCompleteByThread), new object[] { e });
            }
            else
            {
                OnUpdateCompleteByThread(e);
            }
        }

        //发生错误事件
        private delegate void ErrorInfoThreadHandler(UpdateErrorInfo e);
        private void OnHappenErrorByThread(UpdateErrorInfo e)
        {
            if (this.OnHappenError != null)
            {
                //激发OnHappenError事件
                this.OnHappenError(e);
            }
        }
        private void OnHappenError_T(UpdateErrorInfo e)
        {
            if (ParentForm != null)
            {
                ParentForm.BeginInvoke(new ErrorInfoThreadHandler(this.OnHappenErrorByThread), new object[] { e });
            }
            else
            {
                OnHappenErrorByThread(e);
            }
        }
        private delegate void MessageHandler(bool message);
        #endregion



        private void GetVer(string ver, out double _softVer, out double _reVer)
        {
            _softVer = 0;
            _reVer = 0;
            string[] s = ver.Split(new char[] { '.' });
            switch (s.Length)
            {
                case 1:
                    _softVer = ConvertDouble(s[0], 0);
                    break;
                case 2:
                    _softVer = ConvertDouble(s[0] + "." + s[1].PadLeft(5, '0'), 0);
                    break;
                case 3:
                    _softVer = ConvertDouble(s[0] + "." + s[1].PadLeft(5, '0'), 0);
                    _reVer = ConvertDouble(s[2], 0);
                    break;
                case 4:
                    _softVer = ConvertDouble(s[0] + "." + s[1].PadLeft(5, '0'), 0);
                    _reVer = ConvertDouble(s[2] + "." + s[3].PadLeft(5, '0'), 0);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 线程方式判断是否有更新，有更新则激发更新事件
        /// 首先检测更新时间间隔设置，更新配置文件
        /// </summary>
        private void GetVerInfo()
        {
            //获取配置文件信息
            ryCommon.clsStorage sSetting = new ryCommon.clsStorage();
            // UpdateAfterDays defaults to 0 (no day limit), and a missing or unparseable
            // LastTimeUpdate falls back to 1900, which lets the check go ahead.
            sSetting.LoadFromFile(this.SettingPath);
            sSetting.SelectNode("LiveUpdate", "UpdateAfterDays");
            UpdateAfterTime = ConvertInt(sSetting.GetAttrValue("value", "0"), 0);
            sSetting.SelectNode("LiveUpdate", "LastTimeUpdate");
            DateTime LastTimeUpdate = ConvertDateTime(sSetting.GetAttrValue("value", "1900-01-01 12:00:00"), Convert.ToDateTime("1900-01-01 12:00:00"));

            //每间隔多少小时检测更新
            if (this.UpdateLoopHours > 0)
            {
                // Convert.ToInt32 rounds the elapsed hours to the nearest whole number. For
                // example, with UpdateLoopHours 24 and a last check 23.6 hours ago, the value
                // rounds to 24, which is not less than 24, so the check proceeds.
                if (Convert.ToInt32(System.DateTime.Now.Subtract(LastTimeUpdate).TotalHours) < this.UpdateLoopHours)
                {
                    OnNoUpdate_T();
                    return;
                }
            }


            // The day limit compares calendar dates only: a check at 23:59 and another at 00:01
            // the next day count as one day apart.
            if (UpdateAfterTime > 0)
            {
                //检测客户端上次最后更新时间
                if ((System.DateTime.Now.Date - LastTimeUpdate.Date).Days < UpdateAfterTime)
                {
                    //如果更新间隔时间过短则直接退出
                    OnNoUpdate_T();
                    return;
                }
            }

            //更新最后检测时间
            sSetting.SelectNode2("LiveUpdate", "LastTimeUpdate");
            // The time is written before the server is contacted, so a failed server read still
            // counts as a check for both throttles; it is stored with the current culture's format
            // and read back through ConvertDateTime.
            sSetting.SetAttrValue("value", System.DateTime.Now.ToString());
            sSetting.SaveToFile(this.SettingPath);

            //开始判断更新操作
            ryCommon.clsStorage sUpdate = new ryCommon.clsStorage();
            // A return value of 0 from LoadFromFile is treated as failure: an error with ErrorId 2
            // is raised, followed by OnNoUpdate.
            if (sUpdate.LoadFromFile(this.UpdateUrl) == 0)
            {
                UpdateErrorInfo ei;
                ei.ErrorId = 2;
                ei.ErrorStr = "不能读取服务器版本文件:";
                OnHappenError_T(ei);
                OnNoUpdate_T();
                sUpdate.LoadFromXMLText("<Version><SoftVersion Value=\"0.0.0\" /><DataVersion Value=\"0\" /><SoftDate Value=\"\" /><DataDate Value=\"\" /><SoftUpdateDescription Value=\"\" /><DataUpdateDescription Value=\"\" /><FileUpdateUrl Value=\"\" /><DbUpdateUrl Value=\"\" /><SettingXmlUrl Value=\"\" /></Version>");

                return;

            }
            // The raw string is kept for display in UpdateVer, while GetVer yields the encoded
            // numbers used for comparison.
            string SoftVerStr = "0";
            //软件版本
            sUpdate.SelectNode2("LiveUpdate", "SoftVersion");
            this.GetVer(sUpdate.GetAttrValue("value", "0"), out SoftVer, out ReVer);
            SoftVerStr = sUpdate.GetAttrValue("value", "0");

            //软件数据版本
            sUpdate.SelectNode2("LiveUpdate", "DataVersion");
            DataVer = ConvertDouble(sUpdate.GetAttrValue("value", "0"), 0);

            //下载路径
            sUpdate.SelectNode2("LiveUpdate", "FileUpdateUrl");
            FileUpdateUrl = sUpdate.GetAttrValue("value", "");
            sUpdate.SelectNode2("LiveUpdate", "DbUpdateUrl");
            DbUpdateUrl = sUpdate.GetAttrValue("value", "");
            //更新日期说明
            sUpdate.SelectNode2("LiveUpdate", "SoftDate");
            SoftDate = sUpdate.GetAttrValue("value", "");
            sUpdate.SelectNode2("LiveUpdate", "DataDate");
            DataDate = sUpdate.GetAttrValue("value", "");
            //更新说明也放在配置文件里
            sUpdate.SelectNode2("LiveUpdate", "SoftUpdateDescription");
            SoftUpdateDes = sUpdate.GetAttrValue("value", "");
            sUpdate.SelectNode2("LiveUpdate", "DataUpdateDescription");
            DataUpdateDes = sUpdate.GetAttrValue("value", "");
            //参数文件
            sUpdate.SelectNode2("LiveUpdate", "SettingXmlUrl");
            string SettingXmlUrl = sUpdate.GetAttrValue("value", "");

            //零时可运行用户列表
            sUpdate.SelectNode2("LiveUpdate", "TestUser");
            // Spaces become commas and the list is wrapped in commas, so " a b" turns into ",a,b,"
            // and the lookup for ",ab," cannot match inside another id. An empty attribute clears
            // the list, which then means every user is offered the update.
            string TestUser = "," + sUpdate.GetAttrValue("value", "").Replace(" ", ",") + ",";
            if (sUpdate.GetAttrValue("value", "") == "")
            {
                TestUser = "";
            }

            // Raised after all server values are read and before any comparison, whatever the
            // outcome.
            OnReadComplete_T();


            int UpdateResult = 0;
            UpdateInfo ut;
            ut.UpdateDate = "";
            ut.UpdateDes = "";
            ut.UpdateVer = "0";
            ut.UpdateType = "";
            ut.UpdateUrl = "";
            ut.sxSettingXML = SettingXmlUrl;
            //判断是否有更新内容
            //判断软件更新
            if (MySoftVer < SoftVer)
            {
                UpdateResult = 1;

                //提示更新
                ut.UpdateDate = SoftDate;
                ut.UpdateDes = SoftUpdateDes;
                ut.UpdateVer = SoftVerStr;
                ut.UpdateType = "SoftVersion";
                ut.UpdateUrl = FileUpdateUrl;
                DownUrl = FileUpdateUrl;
            }
            else if (MySoftVer == SoftVer && MySoftRVer < ReVer)
            {
                UpdateResult = 1;

                //提示更新
                ut.UpdateDate = SoftDate;
                ut.UpdateDes = SoftUpdateDes;
                ut.UpdateVer = SoftVerStr;
                ut.UpdateType = "SoftVersion";
                ut.UpdateUrl = FileUpdateUrl;
                DownUrl = FileUpdateUrl;
            }
            //判断软件数据更新
            else if (MyDataVer < DataVer)
            {
                UpdateResult = 2;

                //提示更新
                ut.UpdateDate = DataDate;
                ut.UpdateDes = DataUpdateDes;
                // Formatted with a group separator and one decimal, e.g. 3 becomes "3.0" and
                // 1234.5 becomes "1,234.5" in a culture that uses these separators.
                ut.UpdateVer = DataVer.ToString("#,##0.0");
                ut.UpdateType = "DataVersion";
                ut.UpdateUrl = DbUpdateUrl;
                DownUrl = DbUpdateUrl;
            }
            if (UpdateResult > 0)
            {
                // When a test-user list exists, only listed users are offered the update; everyone
                // else gets OnNoUpdate, and UpdateType stays unchanged.
                if (TestUser == "" || TestUser.IndexOf("," + this.CurUserId + ",") >= 0)
                {
                    m_UpdateType = ut;
                    OnUpdateComplete_T(ut);
                }
                else
                {
                    OnNoUpdate_T();
                }
            }
            else
            {
                OnNoUpdate_T();
            }
        }

        #region 下载文件格式化
        /// <summary>
        /// Divides by 1024 while the value exceeds 1024, stopping at TB, so "PB" is never reached.
        /// For example, 1536 gives "1.5KB", while exactly 1024 stays "1024.0Byte" because the test
        /// is strict; no space is put before the unit.
        /// </summary>
        public static string FormatFileSize(long size)
        {
            string[] fileSizeAry = { "Byte", "KB", "MB", "GB", "TB", "PB" };

            double num = size;
            int i = 0;
            while (num > 1024)
            {
                num /= 1024;
                i++;

                if (i == 4)
                    break;
            }

            // 0.0 代表精确到小数点后1位;
            return num.ToString("0.0") + fileSizeAry[i];
        }
        #endregion

        #region 多线程下载更新文件
        private Thread threadDown;

        /// <summary>
        /// 开始下载
        /// </summary>
        public void StartDownload()
        {
            // _Download reads DownUrl when it starts, so DownUrl must already be set by GetVerInfo
            // or by the caller.
            threadDown = new Thread(new ThreadStart(_Download));
            threadDown.Start();
        }
        /// <summary>
        /// 停止下载
        /// </summary>
        public void StopDownload()
        {
            if (threadDown != null)
            {
                // Abort raises ThreadAbortException inside the download thread; the finally block
                // still closes the file stream and the response.
                threadDown.Abort();
            }
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        private void _Download()
        {
            string url = this.DownUrl;
            // The file goes into the startup directory, and FileMode.Create truncates it, so each
            // retry starts from zero.
            string destFile = System.Windows.Forms.Application.StartupPath + "\\" + SaveFileName;

            int errTimes = 0;
            while (true)
            {
                HttpWebResponse response = null;
                System.IO.Stream so = null;
                try
                {
                    response = (HttpWebResponse)System.Net.WebRequest.Create(url).GetResponse();

                    // ContentLength is -1 when the server sends no length, which makes the
                    // computed progress negative until it is clamped below.
                    long totalBytes = response.ContentLength;
                    System.IO.Stream st_res = response.GetResponseStream();

                    so =
                        new System.IO.FileStream(destFile, System.IO.FileMode.Create,
                                        System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                    _DoEvent(url, destFile, totalBytes, 0, false, "准备下载！");

                    long totalBytesDownloaded = 0;
                    byte[] by = new byte[1024 * 4];
                    int osize = st_res.Read(by, 0, by.Length);
                    while (osize > 0)
                    {
                        totalBytesDownloaded += osize;
                        so.Write(by, 0, osize);
                        // The next chunk is read before progress is reported, but
                        // totalBytesDownloaded already counts only the bytes written.
                        osize = st_res.Read(by, 0, by.Length);

                        // Example: 2048 of 8192 bytes gives 25; a length of -1 gives a negative
                        // value, which is clamped to 0.
                        double decProg = totalBytesDownloaded * 100d / totalBytes;
                        if (decProg >= 100) decProg = 100;
                        if (decProg < 0) decProg = 0;//服务器未给出文件大小

                        _DoEvent(url, destFile, totalBytes, decProg, false, string.Format("已下载大小：{0}", FormatFileSize(totalBytesDownloaded)));
                    }

                    so.Close();
                    st_res.Close();

                    // This is the only place IsCompleted is reported as true.
                    _DoEvent(url, destFile, totalBytes, 100, true, "下载完成！");
                    break;
                }
                catch (System.Exception ex)
                {
                    errTimes++;

                    // A download gets five attempts in all, with a 5 second pause after each
                    // failure. Exceptions thrown by a ProgressChanged handler also reach this
                    // catch and count as failures.
                    if (errTimes >= 5)
                    {
                        _DoEvent(url, destFile, 0, 0, false, "下载出错！\r\n" + ex.Message);
                        break;
                    }
                    else
                    {
                        //暂停，等待重试
                        _DoEvent(url, destFile, 0, 0, false, string.Format("( {0} )下载出错,等待重试...", errTimes));
                        System.Threading.Thread.Sleep(1000 * 5);
                    }
                }
                finally
                {
                    //出错或取消时也关闭连接和文件
                    if (so != null) so.Close();
                    // The 100 ms pause below runs after every attempt, including a successful one.
                    if (response != null) response.Close();
                    //暂停
                    System.Threading.Thread.Sleep(100);
                }
            }
        }
        /// <summary>
        /// 处理下载完的事件(参数：下载地址,保存地址,下载的文件总大小,当前下载百分比,是否下载完成)
        /// </summary>
        private void _DoEvent(string url, string filename, long filesize, double progress, bool iscompleted, string currentstatus)
        {
            // With no subscriber, the shared args object is left untouched.
            if (this.ProgressChanged != null)
            {
                _LiveUpdateEventArgs.CurrentFileName = filename;
                _LiveUpdateEventArgs.CurrentFileSize = filesize;
                _LiveUpdateEventArgs.CurrentUrl = url;
                _LiveUpdateEventArgs.CurrProgress = progress;
                _LiveUpdateEventArgs.IsCompleted = iscompleted;
                _LiveUpdateEventArgs.CurrentStatus = currentstatus;

                //有父窗体时在父窗体线程中激发，与其他事件一致
                if (ParentForm != null)
                {
                    // Unlike the other events, this uses synchronous Invoke, so the download
                    // thread waits for the handler and the shared args object is not overwritten
                    // while the handler is still reading it.
                    ParentForm.Invoke(this.ProgressChanged, new object[] { this, _LiveUpdateEventArgs });
                }
                else
                {
                    // Without a form, the handler runs on the download thread.
                    this.ProgressChanged(this, _LiveUpdateEventArgs);
                }
            }
        }
        #endregion
    }
}
