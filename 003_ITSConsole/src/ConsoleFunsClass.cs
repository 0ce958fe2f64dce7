using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

using CommonExt;

namespace ITS_Console
{
    public class ConsoleFunsClass
    {
        #region Variable Define
        /// <summary>
        /// 命令列設定
        /// </summary>
        protected console_ctl m_cmd;

        /// <summary>
        /// 韌體更新是否透過 CommonFlow 記錄
        /// </summary>
        protected bool m_use_commonflow = true;

        /// <summary>
        /// USB 裝置變更通知的 handle
        /// </summary>
        protected IntPtr m_hDevNotify = IntPtr.Zero;

        // GUID_DEVINTERFACE_HID
        static readonly Guid HID_GUID = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");
        const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        const uint DEVICE_NOTIFY_WINDOW_HANDLE = 0;

        [StructLayout(LayoutKind.Sequential)]
        struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }
        #endregion

        #region Dll api declaration
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, uint Flags);
        #endregion

        /// <summary>
        /// 命令列設定初始化
        /// </summary>
        public void cmd_init()
        {
            m_cmd = new console_ctl();
            m_cmd.str_log_path = "";
            m_cmd.str_cmd = new string[0];
            m_cmd.upgrade = new upgrade_info();
            m_cmd.upgrade.b_force = false;
        }

        /// <summary>
        /// 註冊 HID 裝置的插拔通知
        /// </summary>
        /// <param name="hwnd"></param>
        public void RegisterUsbDeviceNotification(IntPtr hwnd)
        {
            DEV_BROADCAST_DEVICEINTERFACE dbi = new DEV_BROADCAST_DEVICEINTERFACE();
            dbi.dbcc_size = Marshal.SizeOf(dbi);
            dbi.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            dbi.dbcc_classguid = HID_GUID;

            IntPtr buffer = Marshal.AllocHGlobal(dbi.dbcc_size);
            Marshal.StructureToPtr(dbi, buffer, true);
            m_hDevNotify = RegisterDeviceNotification(hwnd, buffer, DEVICE_NOTIFY_WINDOW_HANDLE);
            Marshal.FreeHGlobal(buffer);
        }

        /// <summary>
        /// 程式版本
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetAppVersion(CustomID id)
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// 產品版本
        /// </summary>
        /// <returns></returns>
        public string GetProductVersion()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
        }

        /// <summary>
        /// 執行命令列的動作，回傳 ErrorCodes
        /// </summary>
        /// <param name="args"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public int Action(string[] args, console_ctl cmd)
        {
            // Runs with no device command (usage, log settings) need no device.
            if (!args.Any(IsDeviceCommand) && string.IsNullOrEmpty(cmd.upgrade.hex))
                return (int)ErrorCodes.ITS_ERR_NO_NG;

            StaticVar.LogWrite("No device could be opened.\r\n");
            return (int)ErrorCodes.ITS_ERR_INITAIL_DEVICE_NG;
        }

        /// <summary>
        /// 需要裝置的命令
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        static bool IsDeviceCommand(string arg)
        {
            string[] device_cmds = { "/i", "/chkic=", "/cmd=", "/getmode", "/setmode=", "/touch=", "/sw_rst", "/nf=", "/nf_type=", "/nf_cnt=", "/check_fw", "/sensortest:" };
            string str = arg.ToLower();
            return device_cmds.Any(x => x.EndsWith("=") || x.EndsWith(":") ? str.StartsWith(x) : str == x);
        }
    }
}
