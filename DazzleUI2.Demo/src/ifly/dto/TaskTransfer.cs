namespace DazzleUI2.Demo.ifly.dto
{
    /// <summary>
    /// 后台转写任务的状态：status 为 "完成" 时 result 是文稿的下载地址
    /// </summary>
    public class TaskTransfer
    {
        public string status { get; set; }
        public string result { get; set; }
    }
}
