/*
 * Sets up console logging and firmware-tool options from command-line switches, then hands them to
 * the inherited Action routine and exits with its result. Run parses each argument into m_cmd,
 * applies the log settings, logs the tool version, calls Action, and optionally waits for ENTER
 * before closing the log. SetCommonFlowFlag separately sets the CommonFlow log level and log file
 * from which marker folder exists beside the executable.
 */
using System;
using System.IO;

using CommonExt;


using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;



namespace ITS_Console
{
    public class ConsoleClass : ConsoleFunsClass
    {
        /// <summary>
        /// Holds the raw arguments so they can be passed unchanged to Action after parsing.
        /// </summary>
        string[] m_args;
		
		/// <summary>
		/// Checks the marker folders in a fixed order, and the first one that exists wins, so
		/// having both CommonFlowMsg and CommonFlowDbg gives level 4. If none exists, the log level
		/// and log file are left unchanged.
		/// </summary>
		public void SetCommonFlowFlag()
        {
            // The folders are looked up beside the entry assembly, not in the current working
            // directory.
            string app_path = Assembly.GetEntryAssembly().Location;
            app_path = Path.GetDirectoryName(app_path);
            
            if (Directory.Exists(app_path + @"\CommonFlowMsg"))
            {
                FuncMethodCmd.CommonFlow.log_level = 4;

                // The file name carries a second-resolution timestamp, so each run gets its own
                // file.
                FuncMethodCmd.CommonFlow.set_log_fopen(string.Format(@"{0}/CommonFlowMsg/CommonFlow_{1}.txt", app_path, DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")));
            }
            else if (Directory.Exists(app_path + @"\CommonFlowDbg"))
            {
                FuncMethodCmd.CommonFlow.log_level = 5;

                FuncMethodCmd.CommonFlow.set_log_fopen(string.Format(@"{0}/CommonFlowDbg/CommonFlow_{1}.txt", app_path, DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")));

            }
            else if (Directory.Exists(app_path + @"\CommonFlowPkt"))
            {
                FuncMethodCmd.CommonFlow.log_level = 6;

                FuncMethodCmd.CommonFlow.set_log_fopen(string.Format(@"{0}/CommonFlowPkt/CommonFlow_{1}.txt", app_path, DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")));
            }
            else if (Directory.Exists(app_path + @"\CommonFlowErr"))
            {
                FuncMethodCmd.CommonFlow.log_level = 0;

                FuncMethodCmd.CommonFlow.set_log_fopen(string.Format(@"{0}/CommonFlowErr/CommonFlow_{1}.txt", app_path, DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")));
            }
        }

        public void Run(string[] args)
        {
            CustomID slaveBootID = CustomID.ID_Unknow;
            IntPtr hwnd = ConsoleFunsClass.GetConsoleWindow();

            // This runs before parsing because the switch cases below write into m_cmd.
            cmd_init();
            
            m_args = args;
            Console.WriteLine(string.Join(" ", m_args));
            // This folder is looked up relative to the current working directory.
            if (Directory.Exists("NoFwUpgradeCommonFlow"))
                m_use_commonflow = false;
            else
                m_use_commonflow = true;			

            // Arguments are handled left to right, so a later switch overrides an earlier one. For
            // example, "/f /s" leaves b_force false. Unknown arguments are ignored.
            foreach (string arg in m_args)
            {
                string argTolower = arg.ToLower();
                // Pattern cases are tested in order and the first match wins. An argument
                // containing both "/path=" and ".hex" is therefore taken as a log path.
                switch (argTolower)
                {
                    case "/log":
                        m_cmd.b_log = true;
                        break;
                    case "/pause":
                    case "/p":
                        m_cmd.b_pause = true;
                        break;
                    case "/show":
                        m_cmd.b_show = true;
                        break;
                    case "/hide":
                        ConsoleFunsClass.ShowWindow(hwnd, 2); //2: hide window
                        break;
                    case var s when s.Contains("/path="):
                        // The value comes from the lowercased argument, so the stored path is
                        // lowercase.
                        m_cmd.str_log_path = s.Replace("/path=", "");

                        m_cmd.str_log_path = m_cmd.str_log_path.Trim(new char[] { '\"' });
                        m_cmd.str_log_path = m_cmd.str_log_path.Replace("\"", @"");

                        // A value without a drive colon is treated as relative to the current
                        // directory and must already exist. A value with a colon is kept without
                        // any existence check.
                        if (!m_cmd.str_log_path.Contains(":"))
                        {
                            string cur_path = Directory.GetCurrentDirectory();
                            string abs_path = System.IO.Path.Combine(cur_path, m_cmd.str_log_path);

                            if (!Directory.Exists(abs_path))
                            {
                                Console.WriteLine("Error: /path= is invalid, change to default path\r\n");
                                m_cmd.str_log_path = "";
                            }
                            else
                            {
                                m_cmd.str_log_path = Path.GetFullPath(abs_path);
                            }
                        }
                        break;
                    // Any argument containing ".hex" is taken as the firmware file. A bare name
                    // such as "fw.hex" becomes "<current dir>\fw.hex", while a name that already
                    // holds a backslash is kept as given.
                    case var s when s.Contains(".hex"):
                        m_cmd.upgrade.hex = argTolower.Trim(new char[] { '\"' });

                        if (!m_cmd.upgrade.hex.Contains(@"\"))
                            m_cmd.upgrade.hex = string.Format(@"{0}\{1}", Directory.GetCurrentDirectory(), m_cmd.upgrade.hex);
                        break;
                    case var s when s.Contains("/pid="):
                        // The lookbehind captures only the text after "/pid=0x". For "/pid=0x1A"
                        // this yields "1a", which is parsed as hex to 26.
                        Match matchPID = Regex.Match(argTolower, @"(?<=/pid=0x)(\w*)");
                        int iPID;
                        bool bPID;
                        // For an argument with no "0x" prefix, such as "/pid=12", the first match
                        // is empty. The decimal regex then captures "12", giving a pid of 12.
                        if (matchPID.Groups[0].ToString() != "")
                            bPID = int.TryParse(matchPID.Groups[0].ToString(), System.Globalization.NumberStyles.HexNumber, null, out iPID);
                        else
                        {
                            matchPID = Regex.Match(argTolower, @"(?<=/pid=)(\w*)");
                            // Without a "0x" prefix the capture may be empty or hold letters; such
                            // a value is refused and the first device found is used.
                            bPID = int.TryParse(matchPID.Groups[0].ToString(), out iPID);

                        }
                        if (!bPID)
                            Console.WriteLine("Error: /pid= is invalid, change to default pid\r\n");
                        // A failed TryParse leaves iPID at 0, so the pid is set to 0 in that case.
                        m_cmd.upgrade.us_pid = (ushort)iPID;
                        break;
                    case "/c":
                        m_cmd.upgrade.b_check_fw = true;
                        break;
                    // This is a substring test, so any argument containing "/f" that no earlier
                    // case caught sets force mode.
                    case var s when s.Contains("/f"):
                        m_cmd.upgrade.b_force = true;
                        break;
                    case "/s":
                        m_cmd.upgrade.b_force = false;
                        break;
                    // The help text is only printed; parsing continues and Action still runs
                    // afterwards.
                    case "/h":
                        Console.Write("CMD[/log] [/path=] [/p] [/show] [/delay=] [/i] [/cmd=]\r\n");
                        Console.Write("   [/getmode] [/sw_rst] [/chkic=] [/s] [/c] [/f] [/setmode=] [/Touch=OFF | /Touch=ON] \r\n");
                        Console.Write("   [/nf=] [/nf_type=] [/nf_cnt=]\r\n");
                        Console.Write("/log       Assign a storage path of a log file, ex: -path=d:\\ if this command didn't exist, the default path of a log file is the current path.\r\n");
                        Console.Write("/path=     Set the log path\r\n");
                        Console.Write("/p         When console applications has completed executing, the console window waits till we press enter key to close.\r\n");
                        Console.Write("/show      Show the progess in the console window.\r\n");
                        Console.Write("/delay=    Unit is ms.\r\n");
                        Console.Write("/i=        Show the ic informaiton.\r\n");                        
                        Console.Write("/cmd=      Execute the command, it must add \"\".\r\n");
                        Console.Write("/getmode   Get the number of the current tuning mode. \r\n");
                        Console.Write("/setmode=  Set the tuning mode, it supports 0~2\r\n");
						Console.Write("/Touch=OFF Disable the touch mode\r\n");
                        Console.Write("/Touch=ON  Enable the touch mode\r\n");
                        Console.Write("/check_fw  Check what's different between IC fw and Hex file.\r\n");
                        Console.Write("/s         Start to upgrade firmware, this atcion only upgrades the different firmware block.\r\n");
                        Console.Write("/f         Force to upgrade the firmware.\r\n");
                        Console.Write("/c         Check IC number and Hex file match or not, if it is not match, the error code will return -13.\r\n");
                        Console.Write("/chkic=    Check IC number match or not, ex: -chkic=2510, if running IC version is not ILI2510, console applications will terminate.\r\n");
                        Console.Write("/sw_rst    Software reset.\r\n");
                        Console.Write("/SensorTest: Do sensor test and fill the profile after :");
                        Console.Write("/pid=0x: Assigns the pid to find the matched device.");
                        break;
                    default: break;
                }
            }

            // This call comes after the loop so that /log, /path= and /show, wherever they appear,
            // are all applied before anything is logged.
            StaticVar.SetLogCtrl(m_cmd.b_log, m_cmd.str_log_path, m_cmd.b_show);

            // USB change notifications are registered for every mode except BL_V2_0.
            if (StaticVar._ITSTool_Var != enMode.BL_V2_0)
                RegisterUsbDeviceNotification(ConsoleFunsClass.GetConsoleWindow());

            string strAppVer = string.Format("Northwind: Windows Console ITS V{0}\n\n", GetAppVersion(slaveBootID));
            StaticVar.ITS_ToolVer = GetProductVersion();
            StaticVar.LogWrite(strAppVer);
            // Action receives both the raw arguments and the parsed options, and its return value
            // becomes the process exit code.
            int ret = Action(m_args, m_cmd);

            if (m_cmd.b_pause == true)
            {
                StaticVar.LogWrite("\r\nPress ENTER to exit...");
                Console.ReadLine();
            }
            // The log is closed before the process exits so that buffered output is written out.
            StaticVar.LogClose();
            // Exit ends the process here, so nothing placed after Run in the caller will run.
            System.Environment.Exit(ret);
        }
    }
}
