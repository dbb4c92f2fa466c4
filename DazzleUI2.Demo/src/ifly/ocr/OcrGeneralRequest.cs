using System.Configuration;

namespace DazzleUI2.Demo.ifly.ocr
{
    /// <summary>
    /// 印刷文字识别
    /// </summary>
    public static class OcrGeneralRequest
    {
        /// <summary>服务地址（App.config 的 ocr_general_url）</summary>
        public static string ocr_general_url = ConfigurationManager.AppSettings["ocr_general_url"] ?? "";

        /// <summary>
        /// 以签名请求头提交图片，返回服务的 JSON 原文。
        /// </summary>
        public static string Headers(string imagePath)
        {
            return IFlyOcrUtil.post(ocr_general_url, imagePath);
        }
    }
}
