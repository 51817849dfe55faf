/*
 * Drives the update dialog and the download window through one static belvoLin, as a program
 * would. A version file in the temp folder offers version 99.1.0.0. The test thread finds windows
 * by polling Application.OpenForms with WaitFor and reaches their controls only through Invoke or
 * BeginInvoke. Files the updater leaves in the startup folder are cleared before and after each
 * test, and a one-request local HTTP server supplies the downloads.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace LiveUpdate.Tests
{
    /// <summary>
    /// 更新窗口和下载窗口，经由 belvoLin，像程序那样使用
    /// </summary>
    public class DialogTests : IDisposable
    {
        private static readonly string VersionFile = Path.Combine(Path.GetTempPath(), "LiveUpdate.Tests.version.xml");
        private static readonly string Home = Application.StartupPath;
        /// <summary>
        /// Counts OnAppExit calls; it is static because Update is static and raises the event
        /// across all tests.
        /// </summary>
        private static int exits;
        // 程序只建一个 belvoLin：每建一个，共用的 clsLiveUpdate 就多一个处理函数
        private static readonly belvoLin Update = NewBelvoLin();

        private static belvoLin NewBelvoLin()
        {
            belvoLin update = new belvoLin(VersionFile);
            update.OnAppExit += delegate { exits++; };
            return update;
        }

        // 更新测试把本程序当作新版本下载，下载窗口会启动它
        private static void Main()
        {
        }

        /// <summary>
        /// Clears what an earlier run left, so each test starts without a settings file, temp.exe
        /// or update folder.
        /// </summary>
        public DialogTests()
        {
            Dispose();
        }

        /// <summary>
        /// File.Delete does not throw for a missing file, but Directory.Delete does, hence the
        /// Exists check.
        /// </summary>
        public void Dispose()
        {
            File.Delete(Path.Combine(Home, "belvoLin.xml"));
            File.Delete(Path.Combine(Home, "temp.exe"));
            if (Directory.Exists(Path.Combine(Home, "update")))
            {
                Directory.Delete(Path.Combine(Home, "update"), true);
            }
        }

        /// <summary>
        /// Tries up to 600 times, 100 ms apart, so about a minute passes before TimeoutException; a
        /// result equal to default(T), null or false, means not yet, so predicates return true when
        /// done.
        /// </summary>
        private static T WaitFor<T>(Func<T> found)
        {
            for (int i = 0; i < 600; i++)
            {
                try
                {
                    T result = found();
                    if (!Equals(result, default(T)))
                    {
                        return result;
                    }
                }
                catch (InvalidOperationException)
                {
                    //窗体列表正在变化
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        private static T Open<T>() where T : Form
        {
            return WaitFor(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible));
        }

        /// <summary>
        /// Find searches nested controls by Name; BeginInvoke posts the click to the button's
        /// thread without waiting, so a click that opens a modal box does not block the test.
        /// </summary>
        private static void Click(Form form, string button)
        {
            Button b = (Button)form.Controls.Find(button, true)[0];
            b.BeginInvoke(new MethodInvoker(b.PerformClick));
        }

        private static frmUpdate OpenDialog(string fileUpdateUrl)
        {
            File.WriteAllText(VersionFile, CheckTests.LiveUpdateFile("<SoftVersion value='99.1.0.0'/><SoftDate value='2026-12-01'/><SoftUpdateDescription value='第一行&#10;第二行'/><FileUpdateUrl value='" + fileUpdateUrl + "'/>"));
            Update.CheckUpdate();
            return Open<frmUpdate>();
        }

        private static void CloseDialog(frmUpdate dialog)
        {
            dialog.BeginInvoke(new MethodInvoker(dialog.Close));
            WaitFor(() => !Application.OpenForms.OfType<frmUpdate>().Any());
        }

        /// <summary>
        /// Binding port 0 lets the system choose a free port, which is released at once for the
        /// caller to use.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // 在本机回答一次请求
        internal static HttpListener Serve(byte[] body, out string url)
        {
            url = "http://127.0.0.1:" + FreePort() + "/";
            HttpListener server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            server.BeginGetContext(ar =>
            {
                HttpListenerResponse response = server.EndGetContext(ar).Response;
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }, null);
            return server;
        }

        [Fact]
        public void CheckOpensOneDialogWithTheServersVersion()
        {
            frmUpdate dialog = OpenDialog("");
            string shown = (string)dialog.Invoke(new Func<string>(() => dialog.T_UpdateDate + " " + dialog.T_UpdateVer + " " + dialog.T_UpdateDes));
            // SoftDate is shown in 年月日 form and the description keeps its newline; a second
            // CheckUpdate while the dialog is open must not open another.
            Assert.Equal("2026年12月01日 99.1.0.0 第一行\n第二行", shown);
            Update.CheckUpdate();
            Thread.Sleep(2000);
            Assert.Single(Application.OpenForms.OfType<frmUpdate>());
            Assert.True(dialog.Visible);
            CloseDialog(dialog);
        }

        [Fact]
        public void PostponeSavesTheDelayWhereTheCheckReadsIt()
        {
            frmUpdate dialog = OpenDialog("");
            ComboBox days = (ComboBox)dialog.Controls.Find("comboBox1", true)[0];
            dialog.Invoke(new MethodInvoker(() => days.SelectedIndex = 1));
            // Cancel asks in a box titled 提示: No keeps the dialog and saves no delay, while Yes
            // closes it and writes UpdateAfterDays 1 to belvoLin.xml in the startup folder.
            foreach (DialogResult answer in new[] { DialogResult.No, DialogResult.Yes })
            {
                Click(dialog, "btnCancel");
                Form box = WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"));
                Assert.Equal("提示", box.Text);
                box.Invoke(new MethodInvoker(() => box.DialogResult = answer));
                WaitFor(() => !Application.OpenForms.Cast<Form>().Contains(box));
                Thread.Sleep(500);
                Assert.Equal(answer == DialogResult.No, Application.OpenForms.Cast<Form>().Contains(dialog));
                Assert.Equal(answer == DialogResult.Yes, File.ReadAllText(Path.Combine(Home, "belvoLin.xml")).Contains("<UpdateAfterDays value=\"1\" />"));
            }

            clsLiveUpdate next = new clsLiveUpdate(null);
            next.UpdateUrl = VersionFile;
            string result = null;
            next.OnNoUpdate += delegate { result = "none"; };
            next.OnUpdateComplete += delegate { result = "update"; };
            next.StartLiveUpdate();
            Assert.Equal("none", WaitFor(() => result));
        }

        [Fact]
        public void UpdateDownloadsStartsTheNewVersionAndExits()
        {
            // The test assembly serves as the new version; the older, larger temp.exe must be
            // replaced byte for byte and the update folder emptied, after OnAppExit and with every
            // window closed.
            byte[] program = File.ReadAllBytes(typeof(DialogTests).Assembly.Location);
            string url;
            using (Serve(program, out url))
            {
                //上次更新留下的文件
                File.WriteAllBytes(Path.Combine(Home, "temp.exe"), new byte[program.Length + 1000]);
                Directory.CreateDirectory(Path.Combine(Home, "update"));
                File.WriteAllText(Path.Combine(Home, "update", "old.txt"), "");
                int before = exits;

                Click(OpenDialog(url + "new.exe"), "btnUpdate");
                WaitFor(() => exits > before && !Application.OpenForms.OfType<Form>().Any());
                Assert.Equal(program, File.ReadAllBytes(Path.Combine(Home, "temp.exe")));
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Home, "update")));
            }
        }

        [Fact]
        public void FailedDownloadEndsInErrorAndCancelShowsTheDialogAgain()
        {
            // Nothing listens on the free port, so the download fails; its window shows a status
            // starting with 下载出错！, and Cancel there brings the update dialog back.
            frmUpdate dialog = OpenDialog("http://127.0.0.1:" + FreePort() + "/new.exe");
            Click(dialog, "btnUpdate");
            frmStartUpdate download = Open<frmStartUpdate>();
            Control status = download.Controls.Find("label1", true)[0];
            WaitFor(() => status.Text.StartsWith("下载出错！"));
            Click(download, "btnCancel");
            WaitFor(() => dialog.Visible);
            CloseDialog(dialog);
        }
    }
}
