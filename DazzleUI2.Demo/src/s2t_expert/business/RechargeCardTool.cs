/*
 * Fetches a recharge card from the web service, deserializes its JSON, and keeps the card's id in
 * shared static state so that FillRechargeCardTime can later report the seconds used against that
 * card. One of the fetch methods must run first, or the report is sent with an empty id.
 */
using DazzleUI2.Demo.ViewModel;
using Newtonsoft.Json;
using System;
using UIShell.WpfShellPlugin;
using Util;

namespace s2t_expert.business
{
    class RechargeCardTool
    {
        public static RechargeCard getRechargeCardByS2T(string registerCode, int seconds)
        {
            try
            {
                string json = OperateHttpWeb.getRechargeCardByS2T(registerCode, seconds, "Real_time_ASR");

                // Any response containing "fail" is treated as a rejection and falls through to
                // return null instead of being parsed.
                if (json.IndexOf("fail") == -1)
                {
                    RechargeCard temp = JsonConvert.DeserializeObject<RechargeCard>(json);
                    tempId = temp.id;
                    return temp;
                }
            }
            catch (Exception er)
            {
                OperateSaveFile.saveLog(er.Message);
            }

            return null;
        }


        public static RechargeCard getRechargeCardPublic(string registerCode, int seconds, string type)
        {
            string json = OperateHttpWeb.getRechargeCardPublic(registerCode, seconds, type);

            try
            {
                RechargeCard temp = JsonConvert.DeserializeObject<RechargeCard>(json);
                tempId = temp.id;
                return temp;
            }
            catch (Exception er)
            {
                OperateSaveFile.saveLog(json + er.Message);
                // Unlike getRechargeCardByS2T, a failure reaches the caller, with the raw response
                // text as the exception message.
                throw new Exception(json);
            }
        }

        private static string tempId = string.Empty;

        internal static void FillRechargeCardTime(string registerCode, TimeSpan timeSpan)
        {
            try
            {

                // The cast truncates, so 90.9 seconds is reported as 90.
                int seconds = (int)timeSpan.TotalSeconds;

                string msg = null;


                OperateHttpWeb.addS2TLog(tempId, null, null, null, seconds, "Real_time_ASR", msg);

            }
            catch (Exception er)
            {
                OperateSaveFile.saveLog(er.Message);

            }
        }
    }
}
