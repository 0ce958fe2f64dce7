using System.Collections.Generic;

namespace CommonExt
{
    /// <summary>
    /// 韌體更新每個裝置的變數
    /// </summary>
    public class VarUpgrade_Multi_T
    {
        /// <summary>
        /// 韌體版本與各 block 的 CRC
        /// </summary>
        public class DevInfo_T
        {
            public byte[] FW_Ver = new byte[0];
            public List<uint> M_VerifyCodes = new List<uint>();
        }

        /// <summary>
        /// [0] 為 hex 檔，[1] 為 IC
        /// </summary>
        public DevInfo_T[] DevInfo = { new DevInfo_T(), new DevInfo_T() };
    }
}
