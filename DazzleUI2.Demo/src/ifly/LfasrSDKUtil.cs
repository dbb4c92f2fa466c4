/*
 * Checks one transcription task through the lfasr client library and folds every outcome into a
 * string: a message starting with "fail:", the word progressing, or the result data. Progress is
 * fetched first, and the result only once the status equals DONE.
 */
using com.alibaba.fastjson;
using com.milefen.msp.cpdb.lfasr.client;
using com.milefen.msp.cpdb.lfasr.model;
using DazzleUI2.Demo.util;

namespace DazzleUI2.Demo.ifly
{
    /// <summary>
    /// 长音频转写任务的进度和结果（com.milefen.msp.cpdb.lfasr 库的 LfasrClientImp，服务地址见 lfasr.properties）
    /// </summary>
    public static class LfasrSDKUtil
    {
        /// <summary>服务的进度码：0 上传中，2 合并后转写中，9 结果已就绪，负数失败</summary>
        private const int DONE = 9;

        /// <summary>
        /// 以记录中的 appid、secret_key 查询任务 Taskid：失败返回 "fail..."，未完成返回 "progressing"，
        /// 完成返回结果数据（bg、ed、onebest 项的 JSON 数组）
        /// </summary>
        public static string GetS2TResult(VoiceFileInfo vfi, bool flag)
        {
            LfasrClientImp client = new LfasrClientImp(vfi.appid, vfi.secret_key);
            Message message = client.getProgress(vfi.Taskid);
            // A non-zero getOk means the call itself failed, before any task status could be read.
            if (message.getOk() != 0)
                return "fail:" + message.getFailed();
            ProgressStatus status = (ProgressStatus)JSON.parseObject(message.getData(), ikvm.@internal.ClassLiteral<ProgressStatus>.Value);
            if (status.getStatus() < 0)
                return "fail:" + status.getDesc();
            if (status.getStatus() != DONE)
                return "progressing";
            message = client.getResult(vfi.Taskid);
            // A failed result fetch after DONE still returns "fail:", so callers handle both
            // stages the same way.
            return message.getOk() == 0 ? message.getData() : "fail:" + message.getFailed();
        }
    }
}
