namespace LiveUpdate
{
    /// <summary>
    /// Plain data holder for one update check. Every field is a string, and nothing here validates
    /// them.
    /// </summary>
    public struct UpdateInfo
    {
        /// <summary>
        /// 0 自动升级提示 1 可用升级提示
        /// </summary>
        public string UpdateType;

        /// <summary>
        /// 升级描述 
        /// </summary>
        public string UpdateDes;

        /// <summary>
        /// 升级版本 
        /// </summary>
        public string UpdateVer;

        /// <summary>
        /// 升级日期 
        /// </summary>
        public string UpdateDate;

        /// <summary>
        /// 文件地址 
        /// </summary>
        public string UpdateUrl;

        public string sxSettingXML;
    }
}
