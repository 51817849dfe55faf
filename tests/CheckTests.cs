/*
 * Checks which clsLiveUpdate events a check raises for a given version file, settings file and
 * local version. xUnit builds a fresh instance per test, each with its own temporary folder for
 * both files. The handlers append one token per event to result, and OnUpdateComplete or
 * OnNoUpdate also set done. Check writes the version file, starts the check and pumps messages
 * until done is set, then returns the tokens, for example "read SoftVersion 1.3 f". Parallel runs
 * are off because both test classes use files in the startup folder.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LiveUpdate.Tests
{
    /// <summary>
    /// 检测规则：clsLiveUpdate 激发哪个事件
    /// </summary>
    public class CheckTests : IDisposable
    {
        private const string Newer = "<SoftVersion value='1.3'/><FileUpdateUrl value='f'/>";
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly clsLiveUpdate update = new clsLiveUpdate(null);
        private readonly ManualResetEvent done = new ManualResetEvent(false);
        private string result = "";

        public CheckTests()
        {
            Directory.CreateDirectory(dir);
            update.SettingPath = Path.Combine(dir, "belvoLin.xml");
            update.UpdateUrl = Path.Combine(dir, "version.xml");
            //本程序为 1.2.3.4：次版本号和修订号补足5位
            update.MySoftVer = 1.00002;
            update.MySoftRVer = 3.00004;
            update.MyDataVer = 5;
            update.OnReadComplete += delegate { result += "read "; };
            update.OnHappenError += e => result += "error" + e.ErrorId + " ";
            update.OnUpdateComplete += e => { result += e.UpdateType + " " + e.UpdateVer + " " + e.UpdateUrl; done.Set(); };
            update.OnNoUpdate += delegate { result += "none"; done.Set(); };
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        internal static string LiveUpdateFile(string items)
        {
            return "<root><LiveUpdate>" + items + "</LiveUpdate></root>";
        }

        private string Check(string versionItems)
        {
            // With null no file is written, so the check reads whatever UpdateUrl points at:
            // nothing in this folder, or a local HTTP server.
            if (versionItems != null)
            {
                File.WriteAllText(update.UpdateUrl, LiveUpdateFile(versionItems));
            }
            update.StartLiveUpdate();
            // There is no timeout: the loop returns only after OnUpdateComplete or OnNoUpdate, and
            // DoEvents lets anything queued to this thread's message loop run meanwhile.
            while (!done.WaitOne(10))
            {
                Application.DoEvents();
            }
            return result;
        }

        [Theory]
        [InlineData("1.3.0.0", "5", "read SoftVersion 1.3.0.0 f")]
        [InlineData("1.2.3.5", "5", "read SoftVersion 1.2.3.5 f")]
        [InlineData("1.10.0.0", "5", "read SoftVersion 1.10.0.0 f")]
        [InlineData("1.2.3.10", "5", "read SoftVersion 1.2.3.10 f")]
        [InlineData("1.1.9.9", "5", "read none")]
        [InlineData("1.2.3.4", "6", "read DataVersion 6.0 d")]
        [InlineData("1.2.3.4", "5", "read none")]
        public void NewerSoftThenDataVersionIsOffered(string soft, string data, string expected)
        {
            Assert.Equal(expected, Check("<SoftVersion value='" + soft + "'/><DataVersion value='" + data + "'/><FileUpdateUrl value='f'/><DbUpdateUrl value='d'/>"));
        }

        /// <summary>
        /// TestUser holds a space-separated list of names; only a CurUserId in that list is offered
        /// the update, and an empty one is not.
        /// </summary>
        [Theory]
        [InlineData("carol", "read none")]
        [InlineData("", "read none")]
        [InlineData("bob", "read SoftVersion 1.3 f")]
        public void OnlyListedTestUsersAreOffered(string user, string expected)
        {
            update.CurUserId = user;
            Assert.Equal(expected, Check(Newer + "<TestUser value='alice bob'/>"));
        }

        /// <summary>
        /// With a 2-hour loop, a check 1 hour after the last is held back and one after 3 hours
        /// goes ahead; with 2 days to wait, 24 hours is held back and 72 goes ahead. A held-back
        /// check gives "none" without "read", so the version file is not read.
        /// </summary>
        [Theory]
        [InlineData(2, 0, 1, "none")]
        [InlineData(2, 0, 3, "read SoftVersion 1.3 f")]
        [InlineData(0, 2, 24, "none")]
        [InlineData(0, 2, 72, "read SoftVersion 1.3 f")]
        public void RecentCheckHoldsTheNextBack(int loopHours, int afterDays, int hoursAgo, string expected)
        {
            update.UpdateLoopHours = loopHours;
            File.WriteAllText(update.SettingPath, LiveUpdateFile("<UpdateAfterDays value='" + afterDays + "'/><LastTimeUpdate value='" + DateTime.Now.AddHours(-hoursAgo) + "'/>"));
            Assert.Equal(expected, Check(Newer));
            XmlDocument settings = new XmlDocument();
            settings.Load(update.SettingPath);
            DateTime last = DateTime.Parse(settings.SelectSingleNode("//LastTimeUpdate/@value").Value);
            // LastTimeUpdate is rewritten to the present only when the check went ahead; a
            // held-back check leaves the old value.
            Assert.Equal(expected != "none", DateTime.Now - last < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void VersionFileIsReadOverHttp()
        {
            string url;
            using (DialogTests.Serve(Encoding.UTF8.GetBytes(LiveUpdateFile(Newer)), out url))
            {
                update.UpdateUrl = url + "version.xml";
                Assert.Equal("read SoftVersion 1.3 f", Check(null));
            }
        }

        [Fact]
        public void UnreadableVersionFileRaisesErrorThenNoUpdate()
        {
            // No version file exists in the new folder, so the test expects error id 2 and then
            // OnNoUpdate.
            Assert.Equal("error2 none", Check(null));
        }

        [Fact]
        public void EventsComeOnTheParentFormsThread()
        {
            using (Form form = new Form())
            {
                update.ParentForm = form;
                int thread = 0;
                update.OnNoUpdate += delegate { thread = Thread.CurrentThread.ManagedThreadId; };
                form.Show();
                Check(null);
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);

                int progressThread = 0;
                done.Reset();
                update.ProgressChanged += (sender, e) => { progressThread = Thread.CurrentThread.ManagedThreadId; if (e.IsCompleted) done.Set(); };
                string url;
                using (DialogTests.Serve(new byte[10], out url))
                {
                    update.DownUrl = url + "new.exe";
                    update.StartDownload();
                    while (!done.WaitOne(10))
                    {
                        Application.DoEvents();
                    }
                }
                // The download is saved as temp.exe in the startup folder, so the test removes it
                // there.
                File.Delete(Path.Combine(Application.StartupPath, "temp.exe"));
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, progressThread);
            }
        }
    }
}
