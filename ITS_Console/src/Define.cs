using System;
using System.ComponentModel;

namespace ITS_Console
{
    /// <summary>
    /// Codes returned to callers; the underlying type is uint, so values from 0x8000 upward stay
    /// positive. Each Description text already ends in "\r\n", so it can be written out as a
    /// complete line.
    /// </summary>
    public enum ErrorCodes : uint
    {
        /// <summary>
        /// description for no error
        /// </summary>
        [Description("Description for No Error\r\n")]
        ITS_ERR_NO_NG = 0x0000,
        /// <summary>
        /// description for Initial the device failed
        /// </summary>
        [Description("Description for Initial the device failed\r\n")]
        ITS_ERR_INITAIL_DEVICE_NG = 0x8001,
        /// <summary>
        /// description for IC information failed
        /// </summary>
        [Description("Description for Show IC information failed\r\n")]
        ITS_ERR_SHOW_IC_INFORMAITON_NG = 0x8002,
        /// <summary>
        /// description for Command is empty
        /// </summary>
        [Description("Description for Command is empty\r\n")]
        ITS_ERR_CMD_EMPTY_NG = 0x8003,
        /// <summary>
        /// description for Checking ic cmd failed
        /// </summary>
        [Description("Description for Checking ic cmd failed\r\n")]
        ITS_ERR_Do_CHECK_IC_NG = 0x8004,
        /// <summary>
        /// description for Sending cmd failed
        /// </summary>
        [Description("Description for Sending cmd failed\r\n")]
        ITS_ERR_SEND_CMD_NG = 0x8005,
        /// <summary>
        /// description for Set the tuning mode number failed
        /// </summary>
        [Description("Description for Set the tuning mode number failed\r\n")]
        ITS_ERR_SET_TUNING_MODE_NG = 0x8006,
        /// <summary>
        /// description for Executing set the tuning mode failed
        /// </summary>
        [Description("Description for Executing set the tuning mode failed\r\n")]
        ITS_ERR_DO_SET_TUNING_MODE_NG = 0x8007,
        /// <summary>
        /// description for Parseing the cdc cmd failed
        /// </summary>
        [Description("Description for Parseing the cdc cmd failed\r\n")]
        ITS_ERR_PARSE_CDC_CMD_NG = 0x8008,
        /// <summary>
        /// description for Doing the cdc cmd failed
        /// </summary>
        [Description("Description for Doing the cdc cmd failed\r\n")]
        ITS_ERR_DO_CDC_CMD_NG = 0x8009,
        /// <summary>
        /// description for Getting the tuning mode number failed
        /// </summary>
        [Description("Description for Getting the tuning mode number failed\r\n")]
        ITS_ERR_GET_TUNING_MODE_NG = 0x800a,
        /// <summary>
        /// description for Enable the touch mode failed
        /// </summary>
        [Description("Description for Enable the touch mode failed\r\n")]
        ITS_ERR_ENALBE_TOUCH_MODE_NG = 0x800b,
        /// <summary>
        /// description for Disable the touch mode failed
        /// </summary>
        [Description("Description for Disable the touch mode failed\r\n")]
        ITS_ERR_DISALBE_TOUCH_MODE_NG = 0x800c,
        /// <summary>
        /// description for the numbers of noise frequency is wroing
        /// </summary>
        [Description("Description for the numbers of noise frequency is wroing\r\n")]
        ITS_ERR_NOISE_FRQ_PARAMS_NUMBERS_NG = 0x800d,
        /// <summary>
        /// description for the range of the sine parameters of noise frequency is out of range
        /// </summary>
        [Description("Description for the range of the sine parameters of noise frequency is out of range\r\n")]
        ITS_ERR_NOISE_FRQ_SINE_PARAMS_NUMBERS_NG = 0x800e,
        /// <summary>
        /// description for the range of the swcap parameters of noise frequency is out of range
        /// </summary>
        [Description("Description for the range of the swcap parameters of noise frequency is out of range\r\n")]
        ITS_ERR_NOISE_FRQ_SWCAP_PARAMS_NUMBERS_NG = 0x8010,
        /// <summary>
        /// description for the range of the self parameters of noise frequency is out of range
        /// </summary>
        [Description("Description for the range of the self parameters of noise frequency is out of range\r\n")]
        ITS_ERR_NOISE_FRQ_SELF_PARAMS_NUMBERS_NG = 0x8011,
        /// <summary>
        /// description for the type of noise frequency is wrong
        /// </summary>
        [Description("Description for the type of noise frequency is wrong\r\n")]
        ITS_ERR_NOISE_FRQ_TYPE_NG = 0x8012,
        /// <summary>
        /// description for the frame count of noise frequency is wrong
        /// </summary>
        [Description("Description for the frame count of noise frequency is wrong\r\n")]
        ITS_ERR_NOISE_FRQ_FRAME_CNT_NG = 0x800f,
        /// <summary>
        /// description for the pen signal of noise frequency is wrong
        /// </summary>
        [Description("Description for the pen signal of noise frequency is wrong\r\n")]
        ITS_ERR_NOISE_FRQ_PEN_SIGNAL_NG = 0x8013,
        /// <summary>
        /// description for the pen type of noise frequency is empty
        /// </summary>
        [Description("Description for the pen type of noise frequency is empty\r\n")]
        ITS_ERR_NOISE_FRQ_PEN_TYPE_EMPTY = 0x8014,
        /// <summary>
        /// description for upgrading fw failed
        /// </summary>
        [Description("Description for upgrading fw failed\r\n")]
        ITS_ERR_UPGRADE_FW_NG = 0x8015,
        /// <summary>
        /// description for Parseing the cdc chart type failed
        /// </summary>
        [Description("Description for Parseing the cdc chart type failed\r\n")]
        ITS_ERR_PARSE_CDC_CHARTTYPE_NG = 0x8016,
        /// <summary>
        /// description for Call_ITS failed
        /// </summary>
        [Description("Description for Call_ITS failed\r\n")]
        ITS_ERR_CALL_ITS = 0x8017,
        /// <summary>
        /// description for Others failed
        /// </summary>
        [Description("Description for Others failed\r\n")]
        ITS_ERR_OTHERS_NG = 0x8878,
    }

    /// <summary>
    /// 儲存 cdc 的 command 的 struct
    /// </summary>
    public struct CdcTestSettings
    {
        /// <summary>
        /// A struct, so a default instance has enable false, frame_cnt 0, and type and all
        /// reference fields null. Callers must set these before use.
        /// </summary>
        public bool enable;
        public int frame_cnt;
        /// <summary>
        /// Typed as object, so any value can be stored here, and readers must cast it back to the
        /// type the writer used.
        /// </summary>
        public object type;
        /// <summary>
        /// The data format for the captured frames, taken from the CommonExt enumeration.
        /// </summary>
        public CommonExt.enCDCDataFormat format;
        /// <summary>
        /// A nested value, so assigning a CdcTestSettings copies these parameters rather than
        /// sharing them.
        /// </summary>
        public CommonExt.V6_CDC_MODE_Define.TEST_MODE_BG_BK_Params TestModeParams;

        /// <summary>
        /// When true, the captured frames are recorded.
        /// </summary>
        public bool b_record;
        /// <summary>
        /// The pen status to wait for; it is used together with i_waittime.
        /// </summary>
        public CommonExt.PaintTool_Var.enum_Pen_Status i_waittype;
        public int i_waittime;
    }

    /// <summary>
    /// 儲存 command 的 struct
    /// </summary>
    public struct console_ctl
    {
        /// <summary>
        /// A struct: copying console_ctl copies the flags and the nested upgrade_info by value, but
        /// str_cmd is an array, so both copies share the same elements.
        /// </summary>
        public bool b_log;
        /// <summary>
        /// Only meaningful when b_log is true; it defaults to null.
        /// </summary>
        public string str_log_path;
        /// <summary>
        /// The command tokens. By default the array is null, not an empty array, so readers must
        /// check for both.
        /// </summary>
        public string[] str_cmd;
        /// <summary>
        /// A plain int with no range enforced here.
        /// </summary>
        public int mode;
        /// <summary>
        /// Set to pause the console run.
        /// </summary>
        public bool b_pause;
        /// <summary>
        /// Set to show output on the console.
        /// </summary>
        public bool b_show;
        /// <summary>
        /// A delay amount as a plain int. Its unit and range are not fixed here, and the default is
        /// 0.
        /// </summary>
        public int i_delay_time;
        /// <summary>
        /// Firmware-upgrade options held by value inside the run options.
        /// </summary>
        public upgrade_info upgrade;
    }

    /// <summary>
    /// 儲存 fw upgrade 相關資訊的 struct
    /// </summary>
    public struct upgrade_info
    {
        /// <summary>
        /// Only when this is true do the other upgrade fields matter.
        /// </summary>
        public bool b_upgrade;
        /// <summary>
        /// Set to force the upgrade.
        /// </summary>
        public bool b_force;
        /// <summary>
        /// Set to check the firmware.
        /// </summary>
        public bool b_check_fw;
        /// <summary>
        /// Path or name of the hex image. It defaults to null when unset.
        /// </summary>
        public string hex;
        /// <summary>
        /// The tpl file to use. It defaults to null when unset.
        /// </summary>
        public string tpl_file;
        /// <summary>
        /// Product id limited to 16 bits, range 0 to 65535. A larger value must be rejected or
        /// truncated before it is assigned here.
        /// </summary>
        public UInt16 us_pid;
    }
}
