/*
 * Handles application-wide state and startup. Static fields hold the program's activation status,
 * its window title, and which feature areas are shown or collapsed. A helper asks a remote version
 * endpoint for the website address. OnStartup keeps only one instance running by claiming a named
 * system wait handle before normal startup continues.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using selbevexDub.model;

namespace DazzleUI2.Demo
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public static ProgramStatus programStatus = ProgramStatus.None; //启用程序的状态：分为注册码启用，设备指纹启用

        public static string title = "好易迅转写专家V4.6.13";

        public static Visibility lyzx2 = Visibility.Visible;//录音转写
        public static Visibility ocr = Visibility.Visible;//OCR文字识别
        public static Visibility sszx = Visibility.Visible;//实时转写

        public static Visibility gdgj = Visibility.Collapsed;//顾问工具
        public static Visibility xfkfpd = Visibility.Collapsed;//寻访客户排序

        /// <summary>
        /// Calls "/sysOther/getSoftVersion" with soft=myWebsite and returns the url field of the
        /// parsed SysVersion. A null parse result or any exception from the request or the JSON
        /// parsing falls back to the fixed homepage address, so a failed lookup never throws to the
        /// caller.
        /// </summary>
        public static String getMyWebsite()
        {
            try
            {
                String apiName = "/sysOther/getSoftVersion";
                Dictionary<string, string> alidic = new Dictionary<string, string>();
                alidic.Add("soft", "myWebsite");
                String result = alibaba.api.ApiUtil.@get(apiName, alidic);
                SysVersion version = JsonConvert.DeserializeObject<SysVersion>(result);
                if (version == null)
                    return "https://www.homepage.example";
                else
                    return version.url;
            }
            catch
            {
                return "https://www.homepage.example";
            }
        }

        /// <summary>
        /// Set in OnStartup to the named handle whose creation flag tells whether another instance
        /// already owns the name.
        /// </summary>
        public EventWaitHandle ProgramStarted { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            bool ret;
            ProgramStarted = new EventWaitHandle(false, EventResetMode.AutoReset, "ixteRa", out ret);

            // ret is false when a handle named "ixteRa" already exists, meaning another instance
            // is running. Environment.Exit ends the process at once, before base.OnStartup would
            // open the main window.
            if (!ret)
            {
                Application.Current.Shutdown();
                Environment.Exit(0);
            }
            base.OnStartup(e);
        }
    }

    /// <summary>
    /// Activation modes recorded in App.programStatus, which starts as None.
    /// </summary>
    public enum ProgramStatus
    {
        None, RegCode, Licence
    }
}
