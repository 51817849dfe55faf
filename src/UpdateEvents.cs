using System;

namespace LiveUpdate
{
    /// <summary>
    /// 更新出错信息
    /// </summary>
    public struct UpdateErrorInfo
    {
        /// <summary>
        /// 错误编号
        /// </summary>
        public int ErrorId;

        /// <summary>
        /// 错误说明
        /// </summary>
        public string ErrorStr;
    }

    /// <summary>
    /// 下载进度信息
    /// </summary>
    public class LiveUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// 保存地址
        /// </summary>
        public string CurrentFileName;

        /// <summary>
        /// 下载的文件总大小
        /// </summary>
        public long CurrentFileSize;

        /// <summary>
        /// 下载地址
        /// </summary>
        public string CurrentUrl;

        /// <summary>
        /// 当前下载百分比
        /// </summary>
        public double CurrProgress;

        /// <summary>
        /// 是否下载完成
        /// </summary>
        public bool IsCompleted;

        /// <summary>
        /// 当前状态说明
        /// </summary>
        public string CurrentStatus;
    }

    /// <summary>
    /// 下载进度变化
    /// </summary>
    public delegate void LiveUpdateProgressChanged(object sender, LiveUpdateEventArgs e);

    /// <summary>
    /// 要求主程序退出
    /// </summary>
    public delegate void OnAppExit(object sender, EventArgs e);
}
