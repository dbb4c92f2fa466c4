/*
 * Client for the licensing backend. Each public call flattens its arguments into name/value pairs,
 * and Post turns them into a form and sends it through ApiUtil.post. Any exception becomes an
 * empty string, so callers check for that rather than catching. Verification and Register both
 * send the same machine fingerprint for the same hardware.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using DazzleUI2.Demo.alibaba.api;

namespace Util
{
    /// <summary>
    /// 注册、会员验证和充值卡：向后台请求，返回后台的原文；后台无应答时返回 ""
    /// </summary>
    public static class OperateHttpWeb
    {
        public static string Verification(string registerCode)
        {
            return Post("/verification", "RegisterCode", registerCode, "MachineCode", getRegisterMachineCode(), "AppType", "ixteRa");
        }

        public static string Register(string registerCode)
        {
            return Post("/register", "RegisterCode", registerCode, "MachineCode", getRegisterMachineCode(), "AppType", "ixteRa");
        }

        /// <summary>
        /// 本机指纹：机器名、处理器数和网卡物理地址的 MD5
        /// </summary>
        public static string getRegisterMachineCode()
        {
            // Loopback adapters are skipped and the rest are concatenated in enumeration order, so
            // adding, removing or reordering adapters changes the resulting code.
            string macs = string.Concat(NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback).Select(n => n.GetPhysicalAddress().ToString()));
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + Environment.ProcessorCount + macs));
                // Uppercase hex with no dashes, 32 characters long.
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }

        /// <summary>
        /// Returns false on any failure instead of throwing, and true once DownloadFile completes.
        /// </summary>
        public static bool HttpDownload(string url, string localFile)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, localFile);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 按秒数领取充值卡：RechargeCard 的 JSON，或含 "fail" 的说明
        /// </summary>
        public static string getRechargeCardByS2T(string registerCode, int seconds, string type)
        {
            return Post("/rechargeCard/getRechargeCardByS2T", "RegisterCode", registerCode, "Seconds", seconds.ToString(), "Type", type);
        }

        public static string getRechargeCardPublic(string registerCode, int amount, string type)
        {
            return Post("/rechargeCard/getRechargeCardPublic", "RegisterCode", registerCode, "Amount", amount.ToString(), "Type", type);
        }

        /// <summary>
        /// 记下一张卡用掉的秒数
        /// </summary>
        public static string addS2TLog(string cardId, string registerCode, string taskId, string fileName, int seconds, string type, string msg)
        {
            return Post("/rechargeCard/addS2TLog", "CardId", cardId, "RegisterCode", registerCode, "TaskId", taskId, "FileName", fileName, "Seconds", seconds.ToString(), "Type", type, "Msg", msg);
        }

        /// <summary>
        /// pairs alternates name and value; for example, ("A","1","B",null) sends A=1 and B as
        /// empty. Names must be distinct, because Dictionary.Add throws on a duplicate, and that
        /// exception is raised before the try and so reaches the caller.
        /// </summary>
        private static string Post(string apiPath, params string[] pairs)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                form.Add(pairs[i], pairs[i + 1] ?? "");
            }
            try
            {
                return ApiUtil.post(apiPath, form);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
