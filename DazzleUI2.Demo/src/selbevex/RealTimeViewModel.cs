/*
 * A one-property holder for the realtime page's state, with no logic.
 */
namespace DazzleUI2.Demo.selbevex
{
    /// <summary>
    /// 实时转写页的数据：CurrentFileName 为录音文件名（带扩展名），空时结果文档按时间命名。
    /// </summary>
    public class RealTimeViewModel
    {
        public string CurrentFileName { get; set; }
    }
}
