/*
 * A plain model that carries one recognized-text string and has no logic of its own.
 */
namespace DazzleUI2.Demo.ifly.ocr.model
{
    /// <summary>
    /// 文字识别的结果：识别出的纯文本，每行一段。
    /// </summary>
    public class Data
    {
        public string dataStr { get; set; }
    }
}
