using System.Configuration;

namespace DazzleUI2.Demo.ifly.ocr
{
    /// <summary>
    /// 手写文字识别
    /// </summary>
    public static class OcrHandwritingRequest
    {
        /// <summary>
        /// 以签名请求头提交图片，返回服务的 JSON 原文。
        /// </summary>
        public static string Request(string imagePath)
        {
            return IFlyOcrUtil.post(ConfigurationManager.AppSettings["ocr_handwriting_url"], imagePath);
        }
    }
}
