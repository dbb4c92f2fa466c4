/*
 * Sends fire-and-forget usage records. Each call builds a form from the topic, content, source and
 * the stored register code, posts it through ApiUtil, and swallows any exception so logging never
 * interrupts the caller.
 */
using System;
using System.Collections.Generic;
using DazzleUI2.Demo.alibaba.api;

namespace DazzleUI2.Demo.log
{
    /// <summary>
    /// 使用记录：按主题把一条记录发给后台；发送失败不影响调用方
    /// </summary>
    public static class AlibabaLog
    {
        /// <summary>
        /// Topic names that callers pass as the topic argument.
        /// </summary>
        public const string Login = "login";
        public const string Logout = "logout";
        public const string Lyzx = "lyzx";
        public const string Lyzx2 = "lyzx2";

        public static void PutData(string topic, string content, string source)
        {
            try
            {
                Dictionary<string, string> form = new Dictionary<string, string>();
                form.Add("topic", topic);
                form.Add("content", content);
                form.Add("source", source);
                // Read from application settings on every call, so a code saved after registration
                // is used by the next record.
                form.Add("registerCode", Properties.Settings.Default.RegisterCode);
                ApiUtil.post("/log/putData", form);
            }
            catch (Exception)
            {
            }
        }
    }
}
