/*
 * Opens the main window, titled with the product version, and, when a first command-line argument
 * is given, hands it to belvoLin and runs its update check before Application.Run; the process
 * exits through Environment.Exit(0) when belvoLin raises OnAppExit.
 */
using System;
using System.Windows.Forms;
using LiveUpdate;

namespace Example
{
    /// <summary>
    /// 使用 LiveUpdate 的示例程序：参数是服务器版本文件的地址。
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form main = new Form();
            main.Text = "示例程序 " + Application.ProductVersion;
            if (args.Length > 0)
            {
                CheckUpdate(args[0]);
            }
            Application.Run(main);
        }

        // 单独一个方法：下载的新版本不带参数启动时，不用加载 LiveUpdate.dll
        static void CheckUpdate(string url)
        {
            belvoLin update = new belvoLin(url);
            //新版本已经启动，退出本程序
            update.OnAppExit += delegate { Environment.Exit(0); };
            update.CheckUpdate();
        }
    }
}
