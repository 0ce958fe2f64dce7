using ThirdPartyTools;

namespace FuncMethodCmd
{
    /// <summary>
    /// CDC 資料的換算
    /// </summary>
    public class CDCTool
    {
        /// <summary>
        /// 短路測試的值換算成電阻 (MΩ)：profile 的 [section] Res_K 除以值
        /// </summary>
        /// <param name="ini"></param>
        /// <param name="section"></param>
        /// <param name="raw"></param>
        /// <returns></returns>
        public string ConvertRes(INI_Tool ini, string section, int raw)
        {
            double dK = ini.IniReadDouble(section, "Res_K", 1000);
            return (raw <= 0) ? "N/A" : (dK / raw).ToString("0.00");
        }
    }
}
