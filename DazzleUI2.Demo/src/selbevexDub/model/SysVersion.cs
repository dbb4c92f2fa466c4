namespace selbevexDub.model
{
    /// <summary>
    /// /sysOther/getSoftVersion 的应答：最新版本号和下载地址（myWebsite 时为网站地址）
    /// </summary>
    public class SysVersion
    {
        public string version { get; set; }
        public string url { get; set; }
    }
}
