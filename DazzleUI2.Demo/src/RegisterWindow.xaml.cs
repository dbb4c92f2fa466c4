/*
 * Lets the user activate the program in one of two ways. The first is typing a registration code,
 * which OperateHttpWeb.Register checks. The second is phone verification: GetCodeBtn asks the
 * server to send a code and enables YZBtn, YZBtn checks that code and saves the returned
 * registration code and edition while enabling LognBtn, and LognBtn then registers with the saved
 * code. Results are shown in msgTBox or msgTb and persisted in Properties.Settings.Default, which
 * the constructor reads back.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using Util;
using selbevexDub.model;

namespace DazzleUI2.Demo
{
    /// <summary>
    /// Interaction logic for RegisterWindow.xaml
    /// </summary>
    public partial class RegisterWindow : Window
    {
        /// <summary>
        /// Prefills the password box with the last saved code so it can be resubmitted. The "已注册"
        /// label reflects only the stored isRegistered flag, not a fresh server check.
        /// </summary>
        public RegisterWindow()
        {
            this.InitializeComponent();

            textBox.Password = Properties.Settings.Default.RegisterCode;

            if (Properties.Settings.Default.isRegistered)
            {
                msgTBox.Text = "已注册";
            }

        }
        private void okBtn_Click(object sender, RoutedEventArgs e)
        {

            Register();

        }

        /// <summary>
        /// Judges the server reply by substring. Any reply containing "fail" counts as a failure.
        /// Otherwise the edition comes from the first marker found, checked in the order 高级版, 基础版,
        /// 在线, and defaults to 免费版. For example, a reply containing both "ixteRa基础版" and "ixteRa在线"
        /// yields 基础版.
        /// </summary>
        private void Register()
        {
            String RegisterCode = "";

            RegisterCode = textBox.Password;

            if (string.IsNullOrEmpty(RegisterCode))
            {
                msgTBox.Text = "请填写注册码";
                return;
            }

            String result = OperateHttpWeb.Register(RegisterCode);

            // An empty reply is stored as not registered, but the typed code is still saved, so it
            // reappears the next time the window opens.
            if (string.IsNullOrEmpty(result))
            {
                msgTBox.Text = "注册失败，未返回数据";
                Properties.Settings.Default.RegisterCode = RegisterCode;
                Properties.Settings.Default.isRegistered = false;

                Properties.Settings.Default.Save();
                return;
            }

            if (result.IndexOf("fail") > -1)
            {
                msgTBox.Text = "注册失败：" + result.Trim();
                Properties.Settings.Default.RegisterCode = RegisterCode;
                Properties.Settings.Default.isRegistered = false;

                Properties.Settings.Default.Save();
                return;
            }
            else
            {
                // Version is written only on success. The failure branches clear isRegistered but
                // leave the previously saved Version as it was.
                String version = "免费版";
                if (result.IndexOf("ixteRa高级版") > -1)
                {
                    version = "高级版";
                }
                else if (result.IndexOf("ixteRa基础版") > -1)
                {
                    version = "基础版";
                }
                else if (result.IndexOf("ixteRa在线") > -1)
                {
                    version = "在线版";
                }
                msgTBox.Text = "注册成功(" + version + ")";
                Properties.Settings.Default.RegisterCode = RegisterCode;
                Properties.Settings.Default.Version = version;
                Properties.Settings.Default.isRegistered = true;
                Properties.Settings.Default.Save();
            }


        }
        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens the purchase page built from App.getMyWebsite(), then a second store page. Both
        /// Process.Start calls share one try block, so if the first throws, the second is not
        /// attempted and nothing is shown to the user.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;
                String url = App.getMyWebsite() + "/goumaiS2T.html";
                if (!string.IsNullOrWhiteSpace(url))
                {
                    Process.Start(url);
                }

                url = "https://item.taobao.com/item.htm?id=000000000000";
                if (!string.IsNullOrWhiteSpace(url))
                {
                    Process.Start(url);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The VIP window requires the stored registered flag. This window closes first, and the
        /// VIP dialog then opens modally.
        /// </summary>
        private void Hyperlink_Click2(object sender, RoutedEventArgs e)
        {
            if (!Properties.Settings.Default.isRegistered)
            {
                msgTb.Text = msgTBox.Text = "请先注册/登录";
                return;
            }

            this.Close();

            window.OpenVipWindow wd = new window.OpenVipWindow();
            wd.ShowDialog();
        }

        /// <summary>
        /// Sends the machine code, phone, app type and entered code to "/isRightVerificationCode".
        /// A reply that parses to a Vip saves its registerCode and version but does not set
        /// isRegistered; that flag is set only when LognBtn_Click later succeeds.
        /// </summary>
        private void YZBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String code = this.CodeTb.Text.Trim();
                if (string.IsNullOrWhiteSpace(code))
                {
                    msgTb.Text = "请填写您手机上接受到的验证码";
                    return;
                }
                //获取验证码有效性
                String apiName = "/isRightVerificationCode";
                Dictionary<String, String> alidic = new Dictionary<String, String>();
                alidic.Add("MachineCode", OperateHttpWeb.getRegisterMachineCode());
                alidic.Add("Phone", this.PhoneTb.Text.Trim());
                alidic.Add("AppType", "ixteRa");
                alidic.Add("Code", code);
                String result1 = alibaba.api.ApiUtil.post(apiName, alidic);

                if (string.IsNullOrWhiteSpace(result1))
                {
                    msgTb.Text = "未返回数据";
                }
                else
                {
                    // A reply that is not valid JSON makes DeserializeObject throw, so the catch
                    // shows the parser's message instead of the "错误：" text below.
                    selbevexDub.model.Vip vip = JsonConvert.DeserializeObject<selbevexDub.model.Vip>(result1);
                    if (vip != null)
                    {
                        Properties.Settings.Default.RegisterCode = vip.registerCode;
                        Properties.Settings.Default.Version = vip.version;
                        Properties.Settings.Default.Save();

                        this.LognBtn.IsEnabled = true;
                        msgTb.Text = "验证通过，请登录";
                    }
                    else
                    {
                        msgTb.Text = "错误：" + result1;
                    }
                }
            }
            catch (Exception ex)
            {
                msgTb.Text = ex.Message;
            }
        }

        /// <summary>
        /// Uses the code saved by YZBtn_Click or Register, not the password box. It applies the
        /// same substring rules as Register, but a failure here leaves the saved settings
        /// unchanged, and exceptions appear in a message box rather than msgTb.
        /// </summary>
        private void LognBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String result = OperateHttpWeb.Register(Properties.Settings.Default.RegisterCode);

                if (string.IsNullOrEmpty(result))
                {
                    msgTb.Text = "登录失败，未返回数据";
                    return;
                }

                if (result.IndexOf("fail") > -1)
                {
                    msgTb.Text = "登录失败：" + result.Trim();
                    return;
                }
                else
                {
                    String version = "免费版";
                    if (result.IndexOf("ixteRa高级版") > -1)
                    {
                        version = "高级版";
                    }
                    else if (result.IndexOf("ixteRa基础版") > -1)
                    {
                        version = "基础版";
                    }
                    else if (result.IndexOf("ixteRa在线") > -1)
                    {
                        version = "在线版";
                    }
                    msgTb.Text = "登录成功(" + version + ")";

                    Properties.Settings.Default.Version = version;

                    Properties.Settings.Default.isRegistered = true;
                    Properties.Settings.Default.Save();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Requests a verification code for the trimmed phone number using the same machine code
        /// and app type that YZBtn_Click later sends.
        /// </summary>
        private void GetCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String Phone = this.PhoneTb.Text.Trim();
                if (string.IsNullOrWhiteSpace(Phone))
                {
                    msgTb.Text = "请填写您的手机号";
                    return;
                }

                //获取验证码
                String apiName = "/getVerificationCode";
                Dictionary<String, String> alidic = new Dictionary<String, String>();
                alidic.Add("MachineCode", OperateHttpWeb.getRegisterMachineCode());
                alidic.Add("Phone", Phone);
                alidic.Add("AppType", "ixteRa");
                String result = alibaba.api.ApiUtil.post(apiName, alidic);

                // Only the exact reply "success" enables YZBtn. Calling Equals on the literal
                // means a null result compares false instead of throwing, and any other reply is
                // shown after "错误：".
                if ("success".Equals(result))
                {
                    msgTb.Text = "验证码已发送到您的手机";
                    this.YZBtn.IsEnabled = true;
                }
                else
                {
                    msgTb.Text = "错误：" + result;
                }
            }
            catch (Exception ex)
            {
                msgTb.Text = ex.Message;
            }
        }
    }
}
