/*
 * Thin wrappers over process and registry queries. CloseApp and HasApp match processes by name as
 * Process.GetProcessesByName expects it. AppPath scans the machine-wide uninstall entries in the
 * chosen registry view and returns the first one that matches.
 */
using System.Diagnostics;
using Microsoft.Win32;

namespace sing_broadcast.Util
{
    /// <summary>
    /// 查找已安装的程序、结束和检查进程。
    /// </summary>
    public static class AppTool
    {
        /// <summary>结束名为 processName 的所有进程</summary>
        public static void CloseApp(string processName)
        {
            // Kills every matching process in the order returned; if none match, nothing happens.
            foreach (Process p in Process.GetProcessesByName(processName))
            {
                p.Kill();
            }
        }

        /// <summary>名为 processName 的进程是否在运行</summary>
        public static bool HasApp(string processName)
        {
            return Process.GetProcessesByName(processName).Length > 0;
        }

        /// <summary>
        /// 已安装程序（显示名以 displayName 开头）的卸载程序路径，如 "C:\...\uninstall.exe"；没有时为 null。
        /// is64 为 true 查 64 位注册表视图，false 查 32 位视图。
        /// </summary>
        public static string AppPath(string displayName, bool is64)
        {
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, is64 ? RegistryView.Registry64 : RegistryView.Registry32))
            using (RegistryKey uninstall = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
            {
                if (uninstall == null)
                {
                    return null;
                }
                // The enumeration order decides which entry wins when several display names share
                // the prefix.
                foreach (string name in uninstall.GetSubKeyNames())
                {
                    using (RegistryKey app = uninstall.OpenSubKey(name))
                    {
                        // Entries that cannot be opened, or that have no string DisplayName, are
                        // skipped.
                        string appName = app?.GetValue("DisplayName") as string;
                        // StartsWith(string) is a case-sensitive, culture-aware prefix match; for
                        // example, "Foo" matches "Foo 2.1" but not "foo 2.1".
                        if (appName != null && appName.StartsWith(displayName))
                        {
                            return (app.GetValue("UninstallString") as string)?.Trim('"');
                        }
                    }
                }
            }
            return null;
        }
    }
}
