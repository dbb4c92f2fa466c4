/*
 * Sends GET or form POST requests to the backend at SERVER_URL and returns the reply text decoded
 * as UTF-8. get escapes every query key and value and treats a null value as empty; post sends the
 * fields as a URL-encoded form through WebClient.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;

namespace DazzleUI2.Demo.alibaba.api
{
    /// <summary>
    /// 后台接口：apiPath 接在后台地址 SERVER_URL（App.config）之后，返回后台的原文
    /// </summary>
    public static class ApiUtil
    {
        public static string SERVER_URL = ConfigurationManager.AppSettings["SERVER_URL"] ?? "";

        public static string get(string apiPath, Dictionary<string, string> query)
        {
            // {a:"x y"} gives ?a=x%20y; an empty dictionary still leaves a trailing '?'.
            string url = SERVER_URL + apiPath + "?" + string.Join("&", query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(url);
            }
        }

        public static string post(string apiPath, Dictionary<string, string> form)
        {
            NameValueCollection values = new NameValueCollection();
            foreach (var item in form)
            {
                values.Add(item.Key, item.Value);
            }
            using (WebClient client = new WebClient())
            {
                // UploadValues returns raw bytes, so the reply is decoded as UTF-8 here
                // explicitly.
                return Encoding.UTF8.GetString(client.UploadValues(SERVER_URL + apiPath, "POST", values));
            }
        }
    }
}
